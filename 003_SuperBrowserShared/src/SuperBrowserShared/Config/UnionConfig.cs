namespace SuperBrowserShared.Config
{
    public static class UnionConfig
    {
        /// <summary>
        /// App key of the union gateway: the setting "appkey" ("" when none is set).
        /// </summary>
        public static string GetAppkey()
        {
            return Settings.GetValue("appkey", "");
        }
    }
}
