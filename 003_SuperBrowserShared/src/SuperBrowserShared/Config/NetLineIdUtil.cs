using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Config
{
    /// <summary>
    /// The ids of the net lines the user pinned to the top of the list, kept in settings.cfg.
    /// </summary>
    public class NetLineIdUtil
    {
        private static readonly NetLineIdUtil instance = new NetLineIdUtil();

        public static NetLineIdUtil GetInstance() { return instance; }

        public void SetLineIds(JArray ids) { Settings.SetValue("NET_LINE_TOP_IDS", ids); }

        public JArray GetLineIds() { return Settings.GetValue("NET_LINE_TOP_IDS", new JArray()); }
    }
}
