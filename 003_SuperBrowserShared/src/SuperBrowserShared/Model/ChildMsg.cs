using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using SuperBrowserCommonShared.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SuperBrowserShared.Model
{
    public class ChildMsg
    {
        public string Tag;
        public JObject Data;

        public static ChildMsg CreateRequest(string tag, JObject data)
        {
            return new ChildMsg { Tag = tag, Data = data };
        }
    }
}
