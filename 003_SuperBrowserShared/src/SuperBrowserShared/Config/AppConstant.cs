namespace SuperBrowserShared.Config
{
    /// <summary>
    /// The install folder, and the local DNS ports (one per country, from COUNTRY_START_PORT on) that
    /// the pages' DNS status probes.
    /// </summary>
    public static class AppConstant
    {
        public static string ApkPath => BaseConfig.AppPath;

        public static int COUNTRY_START_PORT = 35300;

        public static int COUNTRY_START_NUM = 10;
    }
}
