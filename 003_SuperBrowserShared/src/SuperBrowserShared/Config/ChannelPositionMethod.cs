namespace SuperBrowserShared.Config
{
    /// <summary>
    /// Where the channel number was found: the disk number, the channel file or the system default.
    /// </summary>
    public static class ChannelPositionMethod
    {
        public const string METHOD_DISK = "disk";

        public const string METHOD_FILE = "file";

        public const string METHOD_SYSTEM = "system";
    }
}
