using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace SuperBrowserShared.Model
{
    public static class JControlHelpers
    {
        public static object GetJSonValue(Newtonsoft.Json.Linq.JObject data, string key)
        {
            return data?[key]?.ToString();
        }
    }
}
