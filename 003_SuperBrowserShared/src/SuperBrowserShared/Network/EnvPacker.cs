namespace SuperBrowserShared.Network
{
    public static class EnvPacker
    {
        /// <summary>
        /// True in a test build, where callers pass their own user id; this is the release build.
        /// </summary>
        public static bool isTestApi = false;
    }
}
