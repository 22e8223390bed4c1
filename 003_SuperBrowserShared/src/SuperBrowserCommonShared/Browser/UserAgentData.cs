/*
 * Public fields for user-agent and client-hint values, filled in by other code;
 * isDisableUserAgentClientHint always returns true.
 */
using System;
using Newtonsoft.Json.Linq;

namespace SuperBrowserCommonShared.Browser
{
    public class UserAgentData
    {
        public Version uaVersion;
        public Version systemVersion;
        public string platform;
        public string bitness;
        public bool wow64;
        public bool isMobile;
        public string model;
        public string architecture;
        public string SysPlatform;
        public JArray brands;
        public JObject fullData;
        public string platformVersion;

        public bool isDisableUserAgentClientHint
        {
            get
            {
                return true;
            }
        }
    }
}
