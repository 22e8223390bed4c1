using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;

namespace SuperBrowserShared.Model
{
    public static class BaseUtils
    {
        public static string BeautifyJson(string json)
        {
            // Invalid JSON throws JsonReaderException instead of returning the input.
            return JToken.Parse(json).ToString(Newtonsoft.Json.Formatting.Indented);
        }
    }
}
