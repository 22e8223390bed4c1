/*
 * Sends log entries for the RPA log service. Both Log overloads pass their data to
 * SgLogSysUtil.Log with the current user number and a local timestamp, then debug-log the returned
 * text. The private HttpPost posts a form to URL, which, like the other API class, prefers the dev
 * server file over a global constant.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace SuperBrowserShared.Network
{
    public class RPALogAPI
    {
        static readonly string TAG = "RPALogAPI";

        public static string URL {
            get {
                DevServerInfo info = XmlSerializeUtil.ReadFromXmlFile<DevServerInfo>(Global.CONFIGPATH + "\\data\\manual\\devServer.xml");
                if (info != null) {
                    return info.RPALogApi;
                } else {
                    return Global.RPA_LOG_URL;
                }
            }
        }

        public static string Log(string tag, string action, string msg, string ext = "") {
            // The 's' format gives yyyy-MM-ddTHH:mm:ss, and replacing T yields yyyy-MM-dd
            // HH:mm:ss.
            string res = SgLogSysUtil.Log("", tag, action, msg, "MessageBox", ext, SgUserRecord.I.userNameNo.ToString(), DateTime.Now.GetDateTimeFormats('s', null)[0].ToString().Replace("T", " "));
            SgLog.Debug(TAG + " Log " + res);
            return res;
        }

        public static string Log(string tag, string action, Exception e, string ext = "")
        {
            // The exception goes to SgLogSysUtil.Log with an empty message text.
            string res = SgLogSysUtil.Log("", tag, action, "", "MessageBox", ext, SgUserRecord.I.userNameNo.ToString(), DateTime.Now.GetDateTimeFormats('s', null)[0].ToString().Replace("T", " "), e);
            SgLog.Debug(TAG + " Log " + res);
            return res;
        }

        private static string HttpPost(IDictionary<string, object> parameters)
        {
            // Values are URL-encoded but keys are not, and a null value throws before the try. Any
            // exception during sending or reading is logged and swallowed, so the result is null.
            var postData = "";
            SgLog.Debug(TAG + " HttpPost");
            foreach (string key in parameters.Keys)
            {
                string o = System.Web.HttpUtility.UrlEncode(parameters[key].ToString());
                postData += (postData.Length > 0 ? "&" : "") + key + "=" + o;
            }

            // URL is evaluated twice here, and each evaluation re-reads the dev server file.
            HttpWebRequest myHttpWebRequest = (HttpWebRequest)WebRequest.Create(RPALogAPI.URL);
            SgLog.Debug(TAG + " HttpPost post url = " + RPALogAPI.URL);
            myHttpWebRequest.ContentType = "application/x-www-form-urlencoded";
            byte[] bytes = Encoding.UTF8.GetBytes(postData);
            myHttpWebRequest.Method = "POST";
            myHttpWebRequest.ContentLength = bytes.Length;
            Stream requestStream = null;
            string result = null;

            try
            {
                requestStream = myHttpWebRequest.GetRequestStream();
                requestStream.Write(bytes, 0, bytes.Length);
                requestStream.Close();
                var stream = myHttpWebRequest.GetResponse().GetResponseStream();
                StreamReader streamReader = new StreamReader(stream);
                result = streamReader.ReadToEnd();
            }
            catch (Exception ex)
            {
                SgLog.Debug(TAG + " HttpPost post error : " + ex.ToString());
            }

            return result;
        }

    }
}
