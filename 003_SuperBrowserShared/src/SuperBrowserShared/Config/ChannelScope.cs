namespace SuperBrowserShared.Config
{
    /// <summary>
    /// Channel marks ([CG] global, [CM] marked pay) and whether this client counts as global.
    /// </summary>
    public static class ChannelScope
    {
        public const string CHANNEL_GLOBAL = "CG";

        public const string CHANNEL_MARK_PAY = "CM";

        public static bool InGlobal { get; private set; } = true;

        public static void SetInGlobal(bool inGlobal)
        {
            InGlobal = inGlobal;
        }
    }
}
