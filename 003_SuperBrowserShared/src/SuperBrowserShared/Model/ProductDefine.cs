namespace SuperBrowserShared.Model
{
    /// <summary>
    /// The product's gateway settings. The web API address (the gateway core's, on this machine)
    /// and the acceleration lists are set when the core is configured.
    /// </summary>
    public static class ProductDefine
    {
        public static string product_code = "SuperBrowser";
        public static bool IS_ZM = false;
        public static bool IS_SMART_FREQUENT = false;
        public static int TEST_URL_INTERVAL = 300;
        public static int TEST_SPEED_COUNT = 3;
        public static object proxy_infos;
        public static string FLAG_PHANTOM_SPYDERS_IFRIT_WUKONG;
        public static string FLAG_PHANTOM_SPYDERS_IFRIT_WUKONG_0;
        public static object FLAG_PHANTOM_SPYDERS_IFRIT_WUKONG_LIST;
        public static object IP_ROTATION_INTERVAL;
        public static bool USE_PHANTOM_SPYDERS_IFRIT_WUKONG = false;
        public static string global_web_url;
        public static string global_api_password;
    }
}
