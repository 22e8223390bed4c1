using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using SuperBrowserCommonShared.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SuperBrowserShared.Model
{
    public static class CefProcessMsgModel
    {
        public static JObject CreateRequestBrowserInfoMsg()
        {
            return new JObject { ["action"] = "requestBrowserInfo" };
        }
    }
}
