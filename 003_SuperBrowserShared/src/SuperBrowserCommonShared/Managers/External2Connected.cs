namespace SuperBrowserCommonShared.Managers
{
    public static class External2Connected
    {
        /// <summary>How a session was connected or ended.</summary>
        public static class ConnectTypeCode
        {
            public const int Login_Manual = 1;
        }
    }
}
