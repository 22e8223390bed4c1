namespace SuperBrowserShared.Model
{
    public enum PriorityLevel
    {
        LOW,
        NORMAL,
        HIGH,
    }
}
