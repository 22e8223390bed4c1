using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using SuperBrowserCommonShared.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SuperBrowserShared.Model
{
    public class ClearUserInfoOptions
    {
        public string BrowserId;
        public bool Cache;
        public Action<string> OnMessage;
        /// <summary>the clear itself, run once the cache is cleared</summary>
        public Action Run;
        public Action StopCefHandle { get; set; }
        public Action<string> DelDataMethod { get; set; }
        public bool S2 { get; set; }
    }
}
