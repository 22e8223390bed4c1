using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Handler
{
    /// <summary>
    /// What the client shares with the per-browser checks: its main window, settings, version and
    /// the exit IP it expects (localIp, set by whoever knows it).
    /// </summary>
    public static class SharedInfo
    {
        public static MainWinForm mainWinForm = new MainWinForm();

        public static JObject settings = new JObject();

        public static string localIp;

        public static string deviceType = "PC";

        public static string AppVersionName = typeof(SharedInfo).Assembly.GetName().Version.ToString();

        public static JObject ipCheckHostToGroup = new JObject();

        /// <summary>the loaded protection plug-in (hash, path); none is loaded here</summary>
        public static CpInsLoader cpInsLoader;

        public class CpInsLoader
        {
            public string hash;
            public string path;
        }
    }
}
