using System;
using Newtonsoft.Json;

namespace SuperBrowserCommonShared.Helpers
{
    public static class SystemLogHelpers
    {
        /// <summary>
        /// 记录网络异常：事件名、现场数据和异常
        /// </summary>
        public static void ReportNetworkException(Exception ex, string eventName, object data)
        {
            // data is serialized to JSON in the log text; null data is written as null.
            ex.Log(eventName + " " + JsonConvert.SerializeObject(data));
        }
    }
}
