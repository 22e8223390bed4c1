namespace SuperBrowserShared.Model.EnvironmentCheck
{
    /// <summary>
    /// The environment checks a page asks about: CPU and memory (CheckSystemInfoModel), disk (CheckDiskModel).
    /// </summary>
    public enum CheckType
    {
        CPU_MEMORY,
        DISK
    }
}
