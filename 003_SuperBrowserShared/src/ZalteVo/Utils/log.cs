using SuperBrowserShared;

namespace ZalteVo.Utils
{
    /// <summary>
    /// ZalteVo's log: the modules' log (Logger).
    /// </summary>
    public static class log
    {
        public static void Info(string message)
        {
            Logger.Info(message);
        }
    }
}
