/*
 * Keeps browser cookies as a JSON array in one file under the app data directory, and uploads a
 * filtered set of them to a management service. SetCookie, RemoveCookies, ClearLocal and
 * SaveCookiesInfo write to that file, and UploadCookies reads it back. SaveCookiesInfo builds
 * system cookies from a CDN config response and also sets the host and tele rules on
 * HttpsServerService.HttpServer. UploadCookies must run the filtering step first, because
 * DoUploadCookies sends whatever StoreCookie holds.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;

using SuperBrowserShared.Model.NetChannel;
using SuperBrowserShared.Network;
using SuperBrowserCommonShared.Browser;

namespace SuperBrowserShared.Model.Cookies
{
    public class StoreCookiesModel
    {
        private static readonly string TAG = "StoreCookiesModel";
        private readonly IBrowserDataProvider dataProvider;
        public StoreCookiesModel(IBrowserDataProvider dataProvider)
        {
            this.dataProvider = dataProvider;
        }
        public void SaveToLocal(string cookie){
            string path = CookiePath;
            StreamUtils.SaveToFile(path, cookie);
            Log.Debug (TAG, "save cookie to local! path:"+path);
        }
        private int lastState = 0;
        /// <summary>
        /// Filled by UploadCookies with the picked cookies and read by DoUploadCookies as
        /// "werift_cookie".
        /// </summary>
        public string StoreCookie { get; set; }
        public string CookiePath { get => DataPathHelper.GetAppDataDirectory() +"/Data/cookie.json"; }
        public bool SetCookie(JArray cookies)
        {
            var jsonString = JsonConvert.SerializeObject(cookies);
            SaveToLocal(jsonString);
            return true;
        }
        /// <summary>
        /// Works the same as SetCookie: the given array replaces the file content, and the method
        /// always returns true.
        /// </summary>
        public bool RemoveCookies(JArray cookies)
        {
            var jsonString = JsonConvert.SerializeObject(cookies);
            SaveToLocal(jsonString);
            return true;
        }
        /// <summary>
        /// Builds a temporary instance only to reach CookiePath, then writes an empty string there.
        /// </summary>
        public static void ClearLocal(IBrowserDataProvider dataProvider){
            var temp = new StoreCookiesModel(dataProvider);
            temp.SaveToLocal("");
        }
        private string GetFromLocal(){
            string path = CookiePath;
            string dataCache = StreamUtils.LoadFromFile(path);
            if (dataCache == null) return null;
            return dataCache;
        }
        /// <summary>
        /// Keeps file order, not the order of names. For example, stored [a, b, c] with names [c,
        /// a] gives [a, c]. A name listed twice adds its cookie twice.
        /// </summary>
        private string PickCookie(string cookies,List<string> names)
        {
            // A missing or empty cookie file, as after ClearLocal writes "", is read as an
            // empty array.
            var array = string.IsNullOrWhiteSpace(cookies) ? new JArray() : JArray.Parse(cookies);
            var filteredArray = new JArray();
            foreach (var obj in array)
            {
                foreach (var name in names)
                {
                    // Every stored entry needs a "name" property, or ToString is called on null.
                    if (obj.ToObject<JObject>()["name"].ToString() == name)
                    {
                        filteredArray.Add(obj);
                    }
                }
            }
            return BaseUtils.BeautifyJson(filteredArray.ToString());
        }
        private ConcurrentDictionary<string, JObject> cookiesMap;  
        private JArray sysCookie;
        /// <summary>
        /// If CreateSysCookieArr returns null, the file is left unchanged, but the method still
        /// returns true.
        /// </summary>
        public bool SaveCookiesInfo(string cdnConfigInfo, LocalGatewayConfig localGatewayConfig)
        {
            sysCookie = CreateSysCookieArr(cdnConfigInfo, localGatewayConfig);
            if (sysCookie != null)
                SaveToLocal(sysCookie.ToString());
            return true;
        }
        private JArray CreateSysCookieArr(string cdnConfigInfo, LocalGatewayConfig localGatewayConfig)
        {
            JArray sysCookieArr = new JArray();
            JObject cdnConfigObj = JsonUtil.GetDataByKey(JObject.Parse(cdnConfigInfo), "result");
            string healthy = cdnConfigObj["healthyurl"].ToString();
            string IP2Connect = ConfigHelper.GetIP2Connect(localGatewayConfig).Split(':')[0];
            healthy = healthy.Replace("{ip2connect}", IP2Connect);

            sysCookieArr.Add(new JObject(new JProperty("name", "X-Mgw-ClientCfg"), new JProperty("value", cdnConfigObj["clientdatacfg"]), new JProperty("url", healthy)));
            sysCookieArr.Add(new JObject(new JProperty("name", "X-Mgw-CfgCache"), new JProperty("value", 1), new JProperty("url", healthy)));
            // The shared server host is set here, before any of the null returns below, so it
            // stays set even when no cookies are saved.
            HttpsServerService.HttpServer.httpsHost = healthy;
            if (cdnConfigObj["segmentcfg"] != null)
            {
                sysCookieArr.Add(new JObject(new JProperty("name", "X-Mgw-SegmentCfg"), new JProperty("value", cdnConfigObj["segmentcfg"]), new JProperty("url", healthy)));
                string segmentCfgStr = cdnConfigObj["segmentcfg"].ToString();
                // The X-Mgw-SegmentCfg entry has already been added at this point, but an empty or
                // "[]" segment config discards the whole array.
                if (segmentCfgStr.Equals("")||segmentCfgStr.Equals("[]"))
                    return null;
            }
                var teleRule = JsonUtil.GetDataByKey(cdnConfigObj, "teleconf")?.ToObject<JArray>();
                if (teleRule != null)
                {
                    foreach (var i in teleRule)
                    {
                        string teleconf = i["teleconf"].ToString();
                        string url = i["weburl"].ToString();
                        // If one entry has an empty teleconf, the array is dropped, but the rules
                        // added to teleRule in earlier loop passes stay.
                        if (teleconf == "")
                            return null;
                        HttpsServerService.HttpServer.teleRule.Add(url, teleconf);
                        sysCookieArr.Add(new JObject(new JProperty("name", "X-Mgw-TeleConf"), new JProperty("value", teleconf), new JProperty("url", url)));
                    }
                }
            return sysCookieArr;
        }

        /// <summary>
        /// Reads the file, keeps the cookies whose names the data provider returns for this exit
        /// state and expiry setting, then sends them through StoreCookieCenter. The "browser/write"
        /// request is queued only if that step succeeds.
        /// </summary>
        public bool UploadCookies(int exitedState, string envId, string contact_id, string ext_data, Action<JObject> uploadSucess, int sessionCookieExpired, int cookieTypeSave)
        {
            var storeCookie = GetFromLocal();
            StoreCookie = PickCookie(storeCookie, dataProvider.GetCookieKeys(exitedState, sessionCookieExpired));
            bool result = StoreCookieCenter.UploadCookieBySys(StoreCookie);
            if (result == false)
            {
                Log.Error(TAG, "failed to upload cookies!");
                return false;
            }
            return DoUploadCookies(envId, cookieTypeSave, contact_id, ext_data, uploadSucess);
        }
        private bool DoUploadCookies(string envId, int is_cover, string contact_id, string ext_data, Action<JObject> uploadSucess)
        {
            var jsonData = new JObject();
            var data = new JObject();
            data.Add("id", envId);
            data.Add("werift_cookie", StoreCookie);
            data.Add("platform", "window");
            // ext_data is sent only when it is not empty, while contact_id is sent whenever it is
            // not null, even if it is empty.
            if (ext_data != null && ext_data != "") data.Add("ext_data", ext_data);
            if (contact_id != null) data.Add("contact_id", contact_id);
            // is_cover carries the cookieTypeSave value passed to UploadCookies.
            data.Add("is_cover", is_cover);
            jsonData.Add("data", data);

            var result = MgmtCenter.GetInstance().QueueRequest(new SuperBrowserCommonShared.Network.CommonRequest("browser/write", (Action<bool, string>)((success, response) =>
            {
                Log.Debug(TAG, "save cookie response:" + response);
                // The callback runs whatever the success flag is, and it parses the response as
                // JSON before passing it on.
                if (uploadSucess != null) uploadSucess(JObject.Parse(response));
            }), jsonData.ToString(Formatting.None), SuperBrowserCommonShared.Network.HttpMethod.POST, null, 5, 0x4, true), false);

            return result;
        }
    }
}
