namespace SuperBrowserShared
{
    /// <summary>
    /// The modules' log: writes to BaseConfig.Log.
    /// </summary>
    public static class Logger
    {
        public static void Info(string msg)
        {
            BaseConfig.Log.Write(msg);
        }
    }
}
