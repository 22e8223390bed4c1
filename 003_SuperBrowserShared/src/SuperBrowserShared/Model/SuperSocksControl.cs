using System;
using System.IO;
using System.Net;
using System.Text;

namespace SuperBrowserShared.Model
{
    /// <summary>
    /// Downloads for the gateway (geo databases and their MD5 list).
    /// </summary>
    public class SuperSocksControl
    {
        /// <summary>
        /// Saves url to savePath, or without one to AppData\{file name of the url}. False on failure.
        /// </summary>
        public bool HttpsConnectProxyWithRepeatConfig(string url, string savePath, string proxyHost, string proxyAuth, string tag)
        {
            try
            {
                if (string.IsNullOrEmpty(savePath))
                {
                    savePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Path.GetFileName(new Uri(url).LocalPath));
                }
                using (var client = new WebClient())
                {
                    client.DownloadFile(url, savePath);
                }
                return true;
            }
            catch (Exception e)
            {
                LogUtil.E("SuperSocksControl", url + " " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// The response text of url, or null on failure.
        /// </summary>
        public string HttpsConnectProxy(string url)
        {
            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    return client.DownloadString(url);
                }
            }
            catch (Exception e)
            {
                LogUtil.E("SuperSocksControl", url + " " + e.Message);
                return null;
            }
        }
    }
}
