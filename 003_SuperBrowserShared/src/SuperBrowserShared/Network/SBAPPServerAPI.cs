using System.Collections.Generic;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using SuperBrowserShared.Native;

namespace SuperBrowserShared.Network
{
    public class SBAPPServerAPI : BaseServerAPI
    {
        /// <summary>
        /// One decorator is shared by every caller of HttpEncipher, and its URL function maps any
        /// old URL to null.
        /// </summary>
        private static readonly BaseHttpDecorator _httpEncipher = new FormalHttpDecorator(oldUrl => null, "");
        private static readonly string TAG = "";

        public static BaseHttpDecorator HttpEncipher
        {
            get { return _httpEncipher; }
        }
        public static string URL
        {
            get { return ""; }
        }

        //获取预设的脚本
        /// <summary>
        /// 获取预设的脚本
        /// </summary>
        public static string GetPresetScripts()
        {
            // Returns null without making a request, so callers must handle a null result.
            return null;
        }

        //根据插件id获取插件信息
        /// <summary>
        /// 根据插件id获取插件信息
        /// </summary>
        public static string GetPluginByIds(JArray ids)// 参数为id的集合
        {
            // Returns null whatever ids holds, including null or an empty array.
            return null;
        }


        //根据应用商店的id列表获取插件id集合。
        /// <summary>
        /// 根据应用商店的id列表获取插件id集合。
        /// </summary>
        /// <param name="ids">应用商店的id列表</param>
        public static string ListByAppstoreIds(JArray ids)// 参数为id的集合
        {
            return null;
        }

        //获取应用商店插件列表
        public static string GetStorePluginList(string storeId, CoreType coreType, out string statusCode)
        {
            // Out parameters must be assigned before returning, so statusCode is set to null
            // although nothing is requested.
            statusCode = null;
            return null;
        }

       

        private static string HttpPost(object url, IDictionary<string, object> parameters,
            out string statusCode, out string requestKey, bool notProxy = true, string[][] headers = null)
        {
            // Both out values are set to null and null is returned; url, parameters, notProxy and
            // headers are not read.
            statusCode = null;
            requestKey = null;
            return null;
        }
    }
}
