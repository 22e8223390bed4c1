namespace VirtualFile.Interface
{
    /// <summary>
    /// Kind of a formatted log entry; UserAdminInfo entries are written only when IsAdminLogEnabled.
    /// </summary>
    public enum LogEntryType
    {
        Debug,
        Information,
        Error,
        UserAdminInfo
    }
}
