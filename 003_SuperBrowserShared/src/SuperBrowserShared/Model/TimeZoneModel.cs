/*
 * InitTimeZoneInfo always returns true and hands back a new empty JObject, whatever browser ID and
 * IP info it is given.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Management;

namespace SuperBrowserShared.Model
{
    public class TimeZoneModel
    {
        private static readonly string TAG;

        static TimeZoneModel()
        {
            TAG = "TimeZoneModel";
        }

        public static bool InitTimeZoneInfo(string browserID, JObject localIpInfo, JObject proxyInfo, out JObject timeZonnJobj)
        {
            // An out parameter must be assigned before return, so callers always receive a
            // non-null object.
            timeZonnJobj = new JObject();
            return true;
        }
    }
}
