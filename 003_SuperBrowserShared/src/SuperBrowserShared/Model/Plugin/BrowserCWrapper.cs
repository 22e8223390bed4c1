using SuperBrowserCommonShared.Helpers;

namespace SuperBrowserShared.Model.Plugin
{
    // 浏览器侧日志
    public class BrowserCWrapper
    {
        private static readonly BrowserCWrapper instance = new BrowserCWrapper();

        public static BrowserCWrapper Instance()
        {
            return instance;
        }

        /// <summary>
        /// Messages print at Info level with tag as the source. LogI is the same call.
        /// </summary>
        public void Log(string tag, string msg)
        {
            LogHelpers.Info().Source(tag).Message(msg).Print();
        }

        public void LogI(string tag, string msg)
        {
            Log(tag, msg);
        }
    }
}
