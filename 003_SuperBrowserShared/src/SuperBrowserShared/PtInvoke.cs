using System;
using System.Diagnostics;

namespace SuperBrowserShared
{
    public static class PtInvoke
    {
        /// <summary>
        /// Opens the address in the default browser. An empty address opens nothing; each call
        /// is logged.
        /// </summary>
        public static bool OpenUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                BaseConfig.Log.Write("OpenUrl: no address, nothing opened");
                return false;
            }
            try
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                BaseConfig.Log.Write("OpenUrl: " + url);
                return true;
            }
            catch (Exception ex)
            {
                BaseConfig.Log.WriteException(ex);
                return false;
            }
        }
    }
}
