namespace SuperBrowserShared.Network
{
    /// <summary>
    /// Test and formal hosts of the advertising service (placeholder values).
    /// </summary>
    public static class NetUrlHost
    {
        public const string TEST_HOST = "test.advertise.example";

        public const string LOGON_TEST_HOST = "logon-test.advertise.example";

        public const string FORMAL_ADVERTISE_HOST = "advertise.example";

        public static bool USE_LOGON_TEST_HOST = false;
    }
}
