namespace SuperBrowserShared.Network
{
    public static class NetDataSource
    {
        /// <summary>
        /// No data source header was sent.
        /// </summary>
        public const int DATA_SOURCE_UNSET = -1;
    }
}
