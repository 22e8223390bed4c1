namespace UIShared
{
    public static class LocationHelper
    {
        /// <summary>
        /// 通知來源的顯示名稱；程式碼裡沒有外掛名稱表，直接顯示外掛類型
        /// </summary>
        public static string PluginSource(string pluginType)
        {
            // Returns the input unchanged, including null.
            return pluginType;
        }
    }
}
