namespace SuperBrowserCommonShared.Configuration
{
    public static class GlobalSwitch
    {
        public enum Item
        {
            EnableInfoNotify
        }

        /// <summary>
        /// The switch's state; no switch is configured in this build, so each has its default.
        /// </summary>
        public static bool On(Item item, bool defaultValue)
        {
            return defaultValue;
        }
    }
}
