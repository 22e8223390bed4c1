using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace SuperBrowserShared.Network
{
    public class QUAVITIXServerAPI : BaseServerAPI
    {
        private static readonly BaseHttpDecorator quaviTixHttpEncipher = new FormalHttpDecorator(
            (string oldUrl) => {
                if (!string.IsNullOrEmpty(SgUserRecord.I.UserServerUrl)) {
                    return oldUrl.Replace(URL, @"https://" + SgUserRecord.I.UserServerUrl + "");
                }

                return oldUrl;
            }, ""
            );

        static readonly string TAG = "QUAVITIXServerAPI:";

        public static BaseHttpDecorator HttpEncipher {
            get {
                return quaviTixHttpEncipher;
            }
        }

        /// <summary>
        /// Re-reads devServer.xml under Global.CONFIGPATH on every access; when that yields an
        /// object its SGBaseApi is used, otherwise the configured domain name. Every endpoint and
        /// the decorator's rewrite depend on this value.
        /// </summary>
        public static string URL { get {
                DevServerInfo info = XmlSerializeUtil.ReadFromXmlFile<DevServerInfo>(Global.CONFIGPATH + "\\data\\manual\\devServer.xml");
                if (info != null) {
                    return info.SGBaseApi;
                } else {
                    return GlobalConfig.Current.ServerAPIDomainName;
                }
            } }

        public static string GetTodoCount()
        {
            StringBuilder path = new StringBuilder(URL);
            path.Append("/media/count");
            Console.WriteLine("path:" + path.ToString());
            Dictionary<string, object> sortedDictionary = new Dictionary<string, object>();
            // An empty dictionary produces an empty form body; statusCode is only logged and
            // requestKey is dropped, so callers see just the body text or null.
            string res = HttpPost(path.ToString(), sortedDictionary, out string statusCode, out string requestKey);
            SgLog.Debug(TAG + " GetTodoCount statusCode : " + statusCode);
            return res;
        }

        public static string OnCheckNew(bool needUpdate)
        {
            return "";
        }

        public static string GetSheduledCustomers()
        {
            // Posts an empty form to the same /media/count path as GetTodoCount.
            StringBuilder path = new StringBuilder(URL);
            path.Append("/media/count");
            Console.WriteLine("path:" + path.ToString());
            Dictionary<string, object> sortedDictionary = new Dictionary<string, object>();
            string res = HttpPost(path.ToString(), sortedDictionary, out string statusCode, out string requestKey);
            SgLog.Debug(TAG + " GetSheduledCustomers statusCode : " + statusCode);
            return res;
        }

        public static string ToDoGetUrl(string filename)
        {
            StringBuilder path = new StringBuilder(URL);
            var cur = DateTime.Now;
            // DateTime ticks are 100 ns units and the constant is the tick count at the Unix
            // epoch, so this gives milliseconds since the epoch on the local clock; for example
            // 621355968010000000 ticks gives 10000000 / 10000 = 1000.
            var timestamp = (cur.Ticks - 621355968000000000) / 10000;
            // The filename is escaped inside the filter, and the filter is escaped for the query.
            string filter = "{'filename':'" + filename.Replace("\\", "\\\\").Replace("'", "\\'") + "','timestamp':" + timestamp + "}";
            path.Append("/getImageUploadUrl?filter=" + Uri.EscapeDataString(filter));
            string res = "", statusCode, requestKey;
            try
            {
                Console.WriteLine("path:" + path.ToString());
                // A WebException inside HttpPost comes back as null, while any other exception
                // escaping it is printed here and swallowed, leaving res as the empty string.
                res = HttpPost(path.ToString(), new Dictionary<string, object>(), out statusCode, out requestKey);
                SgLog.Debug(TAG + " ToDoGetUrl statusCode : " + statusCode);
            }
            catch (Exception ex)
            {
                Console.WriteLine("ex: " + ex.Message);
            }
            return res;
        }

        public static byte[] GetPictureData(string imagePath)
        {
            // The whole file is read and Base64-encoded before the try, so a missing or unreadable
            // file throws to the caller instead of producing null.
            var data = Convert.ToBase64String(File.ReadAllBytes(imagePath));
            var body = new
            {
                image_base64 = data
            };
            var path = URL + "/sg/f/image";

            byte[] result;
            var requestBody = JsonConvert.SerializeObject(body);
            try
            {
                // Builds its own request instead of using HttpPost, so the decorator does not
                // rewrite the address and the proxy is not cleared; the app token from the user
                // record goes in the X-App-Token header.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(path);
                request.Headers.Add("X-App-Token", SgUserRecord.I.userInfo.Value<string>("sgAppToken"));
                request.ContentType = "application/json";
                request.KeepAlive = true;
                request.Method = "POST";
                byte[] bytes = Encoding.UTF8.GetBytes(requestBody);
                request.ContentLength = bytes.Length;
                Stream requestStream = request.GetRequestStream();
                requestStream.Write(bytes, 0, bytes.Length);
                requestStream.Close();

                WebResponse webResponse = request.GetResponse();

                Stream stream = webResponse.GetResponseStream();
                StreamReader streamReader = new StreamReader(stream);
                string responseStr = streamReader.ReadToEnd();
                // The reply text is returned encoded as UTF-8 bytes; a WebException yields null
                // after its stack trace is logged.
                result = System.Text.Encoding.UTF8.GetBytes(responseStr);
            }
            catch (WebException webException)
            {
                result = null;
                SgLog.Debug(webException.StackTrace);
            }
            return result;

        }

        public static bool ToDoPutFile(string path, out string s3Url, out string error, string title, out string uriType, out string downloadPresignUrl)
        {
            // All out values are set before the try, with uriType "0", so callers get these
            // defaults on any failure. Only the null-response case fills error; other failures
            // return false with error empty.
            error = "";
            string res = ToDoGetUrl(Path.GetFileName(path));
            s3Url = "";
            uriType = "0";
            downloadPresignUrl = "";
            try
            {
                string uploadType = null, statusCode, requestKey;
                if (!string.IsNullOrEmpty(title))
                {
                    // With a title, the first reply's uploadType decides: for any value other than
                    // "0" the upload URL is requested again from /getImageUploadUrl without a
                    // filter, repeating until a non-empty reply arrives. Without a title,
                    // uploadType stays null and the first reply is used.
                    uploadType = JsonUtil.ParseJObject(res).Value<string>("uploadType"); ;
                    if (!uploadType.Equals("0"))
                    {
                        do
                        {
                            res = HttpPost(URL + "/getImageUploadUrl", new Dictionary<string, object>(), out statusCode, out requestKey);
                        } while (res.Equals(""));
                    }
                }

                LogMVP.I().Debug(TAG + "ToDoPutFile, res: " + res + ", uploadType" + uploadType);

                // JObject.Value returns null for a missing key, so a reply lacking url, uriType or
                // downloadPresignUrl leaves that out value null.
                JObject objectJ = JsonUtil.ParseJObject(res);
                s3Url = objectJ.Value<string>("url");
                uriType = objectJ.Value<string>("uriType");
                downloadPresignUrl = objectJ.Value<string>("downloadPresignUrl");
                LogMVP.I().Debug(TAG + "Active_Draft_Put, s3Url: " + s3Url + ", uriType " + uriType + ", downloadurl " + downloadPresignUrl);
                // The file at path is uploaded to the returned URL; a null response is reported as
                // an expired timestamp through a fixed user-facing message in error.
                HttpWebResponse response = S3Manager.DoPut(s3Url, path);

                if (response == null)
                {
                    error = "时间戳过期，请退出账号并重新登录再上传文件。";
                    return false;
                }

                // The response is closed on each remaining path; only an OK status with a
                // non-empty s3Url counts as success.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    response.Close();
                    return false;
                }
                if (string.IsNullOrEmpty(s3Url))
                {
                    response.Close();
                    return false;
                }
                response.Close();
                return true;
            }
            catch (Exception exception)
            {
                LogMVP.I().Debug(TAG + exception.Message);
                return false;
            }
        }

        public static string WhiteListCheck()
        {
            StringBuilder path = new StringBuilder(URL);
            Dictionary<string, object> sortedDictionary = new Dictionary<string, object>();
            path.Append("/media/check");
            Console.WriteLine("path:" + path.ToString());
            string res = HttpPost(path.ToString(), sortedDictionary, out string statusCode, out string requestKey);
            SgLog.Debug(TAG + " WhiteListCheck statusCode : " + statusCode);
            return res;
        }

        /// <summary>
        /// paramData is a JSON object; its fields go out as the form.
        /// </summary>
        public static string Post(string postUrl, string paramData)
        {
            // postUrl is appended to the base as is, so it needs its own leading slash like the
            // other endpoint paths; paramData must deserialize to a flat key/value object, since
            // each value's ToString() becomes one form field.
            StringBuilder path = new StringBuilder(URL);
            path.Append(postUrl);
            Dictionary<string, object> sortedDictionary = JsonEx.parse<Dictionary<string, object>>(paramData);
            Console.WriteLine("path:" + path.ToString());
            string res = HttpPost(path.ToString(), sortedDictionary, out string statusCode, out string requestKey);
            SgLog.Debug(TAG + " WhiteListCheck statusCode : " + statusCode);
            return res;
        }

        private static string HttpPost(object url, IDictionary<string, object> parameters, out string statusCode, out string requestKey, bool notProxy = true, string[][] headers = null)
        {
            var postData = "";
            // Values are URL-encoded but keys are not; {a:1, b:"x y"} gives the body a=1&b=x+y. A
            // null value throws here, before the try, so the exception reaches the caller.
            foreach (string key in parameters.Keys)
            {
                string o = System.Web.HttpUtility.UrlEncode(parameters[key].ToString());
                postData += (postData.Length > 0 ? "&" : "") + key + "=" + o;
            }

            var path = url.ToString() + "";
            byte[] bytes = Encoding.UTF8.GetBytes(postData);
            string result = null;
            HttpWebResponse myHttpWebResponse = null;

            try
            {

                // The path is handed by reference to the decorator with the app token and device
                // id before WebRequest.Create, so any change the decorator makes applies to the
                // request actually sent.
                quaviTixHttpEncipher.TransferHttpsUrlEncipher(new TransferHttpsUrlEncipherRequest(ref path, SgUserRecord.I.userInfo.Value<string>("sgAppToken"), SgUserRecord.I.DeviceId));
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(path);
                // With the default notProxy = true the system proxy is bypassed. Each headers
                // entry is a [name, value] pair.
                if (notProxy) {
                    httpWebRequest.Proxy = null;
                }                    

                if (headers != null && headers.Length > 0) {
                    for(int k = 0; k < headers.Length; k++) {
                        httpWebRequest.Headers.Add(headers[k][0], headers[k][1]);
                    }
                }

                httpWebRequest.ContentType = "application/x-www-form-urlencoded";
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentLength = bytes.Length;
                var requestStream = httpWebRequest.GetRequestStream();
                requestStream.Write(bytes, 0, bytes.Length);
                requestStream.Close();

                LogMVP.I().Debug(TAG + "HttpPost, post url = " + path);
                var webResponse = httpWebRequest.GetResponse();
                myHttpWebResponse = (HttpWebResponse)webResponse;
                statusCode = ((HttpWebResponse)webResponse).StatusCode.ToString();

                var stream = webResponse.GetResponseStream();
                var streamReader = new StreamReader(stream);
                result = streamReader.ReadToEnd();
            } catch (WebException webException)
            {
                // statusCode first holds the WebException status name, such as Timeout; when the
                // server did answer, it is replaced by the HTTP status name and that response is
                // closed. result ends null in both cases, and exceptions of other types propagate.
                statusCode = webException.Status.ToString();
                Console.WriteLine("statusCode: " + statusCode);
                var httpWebResponse = (HttpWebResponse)webException.Response;
                if (httpWebResponse == null)
                {
                    result = null;
                } else
                {
                    var stream = httpWebResponse.GetResponseStream();
                    var streamReader = new StreamReader(stream);
                    result = streamReader.ReadToEnd();
                    myHttpWebResponse = httpWebResponse;
                    statusCode = myHttpWebResponse.StatusCode.ToString();
                    result = null;
                    httpWebResponse.Close();
                }
            }

            // Whenever a response object exists, successful or not, CloseResponse receives it with
            // result and a factory that issues a GET for a new path, and it supplies requestKey;
            // without a response requestKey is empty.
            if (null != myHttpWebResponse)
            {
                quaviTixHttpEncipher.CloseResponse(myHttpWebResponse, result, new Func<string, HttpWebResponse>(newPath => (HttpWebResponse)WebRequest.Create(newPath).GetResponse()), out string instanceFlag, out requestKey);
            } else
            {
                requestKey = String.Empty;
            }

            // The full URL, form body and result go to the sensitive log.
            LogMVP.I().SensitiveLog(url + "\nParam:" + postData + "\nResult:\n" + result);
            return result;
        }

        }
}
