namespace SuperBrowserShared.Modules
{
    /// <summary>
    /// Reject codes of the modules' own failures (the server's codes pass through as they come).
    /// </summary>
    public static class NativeModuleError
    {
        /// <summary>The server could not be reached or its answer not read.</summary>
        public const int API_ERROR = -1;
    }
}
