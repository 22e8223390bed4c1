namespace SuperBrowserShared.Modules
{
    /// <summary>
    /// The local databases' file names and the key-value table in them.
    /// </summary>
    public static class CommonConst
    {
        public const string DatabaseFileKey = "local_storage.db";
        public const string SessionDatabaseFileKey = "session_storage.db";
        public const string CloudFileDatabase = "cloud_file.db";
        public const string TableParm = "parm";
    }
}
