// Stand-in for the vendor's HTTP servers that the 003 API clients call (COMM, QUAVITIX with its S3
// uploads, the RPA log): one loopback server, address http://127.0.0.1:PORT. It works from each
// request: a PUT stores the body under its path and a GET returns what was stored there (404 when
// nothing was); a POST is decoded (zlib-packed bodies are unpacked, V100 bodies decrypted with
// their TEA-wrapped session key, forms and JSON parsed), kept in Received, counted per path and
// answered with {"code":0,"msg":"ok","count":N,"data":<what was posted>} (a POST to .../get: the "data" last
// posted to .../set), packed when the request
// was, encrypted with a new TEA-wrapped session key when a V100 body came as application/json;
// getImageUploadUrl answers an upload address under /s3/ of this server for the file named in its
// filter. A body it can't decode gets a 400. /erp and /sblogin play the ERP login server (VendorServer.Erp.cs), /line/elect the line-election server (VendorServer.Lines.cs). Run: VendorServer.exe PORT
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Ionic.Zlib;
using Newtonsoft.Json.Linq;
using SuperBrowserShared.Network;
using SuperBrowserShared.Network.TeaCrypto;

namespace VendorServer
{
    public partial class VendorServer : IDisposable
    {
        public readonly string Url;

        /// <summary>Decoded POSTs by path, in order of arrival.</summary>
        public readonly List<KeyValuePair<string, JToken>> Received = new List<KeyValuePair<string, JToken>>();

        private readonly Dictionary<string, byte[]> stored = new Dictionary<string, byte[]>();
        private readonly Dictionary<string, JToken> kept = new Dictionary<string, JToken>();
        private readonly Dictionary<string, int> counts = new Dictionary<string, int>();
        private readonly HttpListener listener = new HttpListener();

        public VendorServer(int port)
        {
            Url = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            listener.BeginGetContext(Next, null);
        }

        private void Next(IAsyncResult result)
        {
            try
            {
                var context = listener.EndGetContext(result);
                listener.BeginGetContext(Next, null);
                Handle(context);
            }
            catch (Exception) { }
        }

        public static void Main(string[] args)
        {
            using (new VendorServer(int.Parse(args[0])))
            {
                Console.WriteLine("listening on 127.0.0.1:" + args[0]);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            // a package named by ?download= (the plugin update address) is stored under path/name
            string path = request.Url.AbsolutePath + (request.QueryString["download"] == null ? "" : "/" + request.QueryString["download"]);
            byte[] body;
            using (var memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                body = memory.ToArray();
            }
            int status = 200;
            string reply = "", sessionKey = null;
            byte[] stored200 = null;
            lock (this)
            {
                if (request.HttpMethod == "PUT")
                    stored[path] = body;
                else if (request.HttpMethod == "GET" && path == "/line/elect")
                    reply = Elect(request.QueryString["key"]);
                else if (request.HttpMethod == "GET")
                {
                    if (stored.TryGetValue(path, out body))
                        stored200 = body;
                    else
                        (status, reply) = (404, "{\"code\":404,\"msg\":\"nothing stored at " + path + "\"}");
                }
                else
                {
                    string text = Encoding.UTF8.GetString(body);
                    Match packed = Regex.Match(text, "(.*)bae6cb6160d6a54b\\d+$");
                    try
                    {
                        JToken data = Decode(packed.Success ? ZlibStream.UncompressString(Convert.FromBase64String(packed.Groups[1].Value)) : text, request.ContentType, out sessionKey);
                        Received.Add(new KeyValuePair<string, JToken>(path, data));
                        counts[path] = counts.TryGetValue(path, out int count) ? count + 1 : 1;
                        if (path.EndsWith("/set"))
                            kept[path.Substring(0, path.Length - 4) + "/get"] = data["data"];
                        reply = path.EndsWith("/getImageUploadUrl") ? UploadAddress(request.QueryString["filter"])
                            : path == "/erp" || path == "/sblogin" ? Erp(path, (JObject)data).ToString()
                            : path == "/line/elect" ? Elect(data.ToString())
                            : new JObject { { "code", 0 }, { "msg", "ok" }, { "count", counts[path] }, { "data", kept.TryGetValue(path, out JToken value) ? value : data } }.ToString();
                        if (packed.Success)
                            reply = BaseHttpDecorator.SpecialAESEncryptZlibString(reply);
                        if (sessionKey != null && (request.ContentType ?? "").StartsWith("application/json"))
                        {
                            var key = new AESCryptoUtil.SecKey();
                            reply = HttpUtility.UrlEncode(key.set(reply));
                            context.Response.AddHeader(V100SecKeyDefine.SECKEY_INDEX, TeaHelpers.blockTEAEncryptAndEncode(key.get(), BaseServerAPI.TEA_KEY));
                        }
                    }
                    catch (Exception e)
                    {
                        (status, reply) = (400, new JObject { { "code", 400 }, { "msg", e.Message } }.ToString());
                    }
                }
            }
            byte[] bytes = stored200 ?? Encoding.UTF8.GetBytes(reply);
            context.Response.StatusCode = status;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>
        /// A V100 body ({token, seckey}) decrypted; a form as an object; other JSON as it is; else the text.
        /// </summary>
        private static JToken Decode(string text, string contentType, out string sessionKey)
        {
            sessionKey = null;
            if ((contentType ?? "").StartsWith("application/x-www-form-urlencoded"))
            {
                var form = HttpUtility.ParseQueryString(text);
                var fields = new JObject();
                foreach (string name in form)
                    fields[name] = form[name];
                return fields;
            }
            JToken json;
            try { json = JToken.Parse(text); }
            catch (Exception) { return text; }
            if (json is JObject v100 && v100[V100PostBodyIndex.TOKEN_INDEX] != null && v100[V100SecKeyDefine.SECKEY] != null)
            {
                sessionKey = TeaHelpers.blockTEADecrypt((string)v100[V100SecKeyDefine.SECKEY], BaseServerAPI.TEA_KEY);
                string plain = AESCryptoUtil.DecryptS(AESCryptoUtil.DecryptS((string)v100[V100PostBodyIndex.TOKEN_INDEX], AESCryptoUtil.SPECIAL_KEY), sessionKey);
                return Decode(plain, null, out _);
            }
            return json;
        }

        private string UploadAddress(string filter)
        {
            string name = filter == null ? "upload" : (string)JObject.Parse(filter)["filename"];
            string url = Url + "/s3/" + Uri.EscapeDataString(name);
            return new JObject { { "url", url }, { "uriType", "0" }, { "downloadPresignUrl", url } }.ToString();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
