namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// NotInit is the zero value, so an unset field of this type reads as NotInit.
    /// </summary>
    public enum InitStatus
    {
        NotInit,
        Initializing,
    }
}
