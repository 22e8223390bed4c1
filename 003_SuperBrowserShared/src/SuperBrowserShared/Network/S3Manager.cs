using System.IO;
using System.Net;

namespace SuperBrowserShared.Network
{
    public static class S3Manager
    {
        /// <summary>
        /// PUTs the file to a pre-signed upload address; null when the address or server refuses it.
        /// </summary>
        public static HttpWebResponse DoPut(string url, string path)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "PUT";
                byte[] bytes = File.ReadAllBytes(path);
                request.ContentLength = bytes.Length;
                using (var stream = request.GetRequestStream())
                    stream.Write(bytes, 0, bytes.Length);
                return (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e)
            {
                SgLog.Debug("S3Manager.DoPut " + url + ": " + e.Message);
                return null;
            }
        }
    }
}
