namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// Stop is the zero value, so an unset field of this type reads as Stop.
    /// </summary>
    public enum WorkStatus
    {
        Stop,
        Start,
        Running,
    }
}
