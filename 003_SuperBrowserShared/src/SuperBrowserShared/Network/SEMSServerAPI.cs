/*
 * Holds a static set of server-call entry points, named for stores, plugin reports, messages,
 * whitelists, workbench favorites and VPS devices, along with shared HTTP helpers, on a class
 * derived from BaseServerAPI. As the code stands, every method returns null and sets each out
 * parameter to null. Callers therefore get no response text, JSON token or status code back from
 * any of them. The only state is one static decorator, built in the static constructor and exposed
 * through HttpEncipher. No method reads or writes that state, so no call order is required.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;

namespace SuperBrowserShared.Network
{
	public class SEMSServerAPI : BaseServerAPI
	{
		/// <summary>
		/// Assigned once, when the class is first used, and never reassigned, so every caller of
		/// HttpEncipher gets this same instance.
		/// </summary>
		private static readonly BaseHttpDecorator httpEncipher;

		static SEMSServerAPI()
		{
			// The URL-mapping function passed here returns null for any incoming URL; what the
			// decorator then does with that null is decided by FormalHttpDecorator.
			httpEncipher = new FormalHttpDecorator(new Func<string, string>(oldUrl => null), "");
		}

		public static BaseHttpDecorator HttpEncipher
		{
			get
			{
                return httpEncipher;
            }
		}

		/// <summary>
		/// Always yields null, so any request address built from URL starts from a null base.
		/// </summary>
		public static string URL
		{
			get
			{
                return null;
            }
		}


		/// <summary>
		/// Callers must declare statusCode, but it always comes back null, so testing it against an
		/// expected code never matches.
		/// </summary>
		public static string PostStoreAddtionAmend(string addtion_id, string store_id, string name, string url, string username, string password, out string statusCode)
        {
            statusCode = null;
            return null;
        }


        public static string PostStoreAddtionAdd(string store_id, string name, string url, string username, string password, out string statusCode)
        {
            statusCode = null;
            return null;
        }


        public static string GetStoreIDNameList(out string statusCode)
        {
            statusCode = null;
            return null;
        }


        public static string BrowserDataReturn(string data)
        {
            return null;
        }


        public static string GetAddtionIDNameList(string store_id, out string statusCode)
        {
            statusCode = null;
            return null;
        }


        public static string PostStoreDataOnLine(string store_id, string username, string password, out string statusCode)
        {
            statusCode = null;
            return null;
        }


        public static string ResponseStoreStatus(string store_id)
        {
            return null;
        }


		/// <summary>
		/// Returns a null JToken rather than an empty array, so a caller that indexes or enumerates
		/// the result without a null check throws NullReferenceException.
		/// </summary>
		public static JToken GetWebsitesList()
		{
			return null;
		}


        /// <summary>
        /// taskType defaults to an empty string when omitted, and the result is a null JObject
        /// whatever the arguments.
        /// </summary>
        public static JObject PluginReportPutFile(string code, string path, string name, string taskType = "")
        {
            return null;
        }


        public static string PluginReportSavePutRecord(string code, string url, string filename, string type)
        {
            return null;
        }


        public static string PluginReportGetUrl(string code, string filename, string taskType)
        {
            return null;
        }


        public static string AddWhiteList(string name, string domain)
        {
            return null;
        }


        public static string GetMessageDetail(string messageid, out string statusCode)
        {
            statusCode = null;
            return null;
        }


        public static string StoreOpenFailed(JObject store)
        {
            return null;
        }


        public static string StoreSyncOpen(JArray store_list)
        {
            return null;
        }


        public static string GetPresetScripts()
        {
            return null;
        }


        public static string GetMessageDetails(List<string> messageids, out string statusCode)
        {
            statusCode = null;
            return null;
        }


        /// <summary>
        /// The id array is not read, so both the result and statusCode are null even for an empty
        /// or null array.
        /// </summary>
        public static string SetMessageRead(long[] messageids, out string statusCode)
        {
            statusCode = null;
            return null;
        }


        public static string DeleteWorkbenchUserFavorit(JArray ids)
        {
            return null;
        }


        public static string UploadWorkbenchUserFavorit(JArray list)
        {
            return null;
        }


        public static string GetWorkbenchUserFavorit()
        {
            return null;
        }


        public static string GetTagWebsiteList(out string statusCode)
        {
            statusCode = null;
            return null;
        }


        public static string GetPlatformHost()
        {
            return null;
        }


        public static string GetUserPluginList(out string statusCode)
        {
            statusCode = null;
            return null;
        }


        public static string GetLogFileUpdateUrl(string store_id)
        {
            return null;
        }


        public static string GetStoreOpenUser(string storeId, out string statusCode)
        {
            statusCode = null;
            return null;
        }


        public static string GetStorePluginList(string storeId, out string statusCode)
        {
            statusCode = null;
            return null;
        }


        public static string PluginPeportPut(string code, string name, string base64_file, string taskType = "")
        {
            return null;
        }


        /// <summary>
        /// None of the five identifying values is read or checked, and the result is null for any
        /// input.
        /// </summary>
        public static string ApplyAuth(string companyId, string UserId, string newMachingString, string clientIp, string macAddress)
        {
            return null;
        }


        public static string WhiteListCheck(string companyId, string UserId, string url)
        {
            return null;
        }


        public static string WhiteListCompanyUrl(string companyId, string UserId)
        {
            return null;
        }


        public static string SecurityUserAccessRule(string storeId)
        {
            return null;
        }


        /// <summary>
        /// Each VPS method from here down takes a device or vps id, does not use it, and returns
        /// null.
        /// </summary>
        public static string GetVpsInfo(string vps_device_id)
        {
            return null;
        }


        public static string GetVpsOnlineList(string vps_device_id)
        {
            return null;
        }


        public static string EnergyVpsStart(string vps_device_id)
        {
            return null;
        }


        public static string EnergyVpsStatus(string vps_device_id)
        {
            return null;
        }


        public static string EnergyVpsClose(string vps_device_id)
        {
            return null;
        }


        public static string UploadVpsStatus(string vps_id)
        {
            return null;
        }


        public static string UploadVpsOpenStatus(string vps_id)
        {
            return null;
        }


        public static string UploadVpsStopStatus(string vps_id)
        {
            return null;
        }


        public static string GetFillUrl(string companyId, string UserId)
        {
            return null;
        }


        /// <summary>
        /// Both parameters are typed object, so any value compiles as url or postData, and the
        /// result is null.
        /// </summary>
        internal static string PostData(object url, object postData)
        {
            return null;
        }


        /// <summary>
        /// notProxy defaults to true and headers to null; statusCode and requestKey are both set to
        /// null before the method returns null.
        /// </summary>
        private static string HttpGet(object url, out string statusCode, out string requestKey, bool notProxy = true, string[][] headers = null)
        {
            statusCode = null;
            requestKey = null;
            return null;
        }


        /// <summary>
        /// paddingMode defaults to PaddingMode.Zeros, the System.Security.Cryptography enum. The
        /// parameters dictionary is not read, and the outputs match HttpGet: null body, status and
        /// key.
        /// </summary>
        private static string HttpPost(object url, IDictionary<string, object> parameters, out string statusCode, out string requestKey, bool notProxy = true, string[][] headers = null, PaddingMode paddingMode = PaddingMode.Zeros)
        {
            statusCode = null;
            requestKey = null;
            return null;
        }


        /// <summary>
        /// Takes method as an object alongside the same options as HttpPost, and likewise yields
        /// null for the body and both out values.
        /// </summary>
        private static string HttpRequest(object url, object method, IDictionary<string, object> parameters, out string statusCode, out string requestKey, bool notProxy = true, string[][] headers = null, PaddingMode paddingMode = PaddingMode.Zeros)
        {
            statusCode = null;
            requestKey = null;
            return null;
        }

	}
}
