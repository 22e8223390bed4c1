using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace SuperBrowserShared.Model
{
    public static class BrowserProgressKey
    {
        /// <summary>temporary cache folders (always deleted)</summary>
        public const string CACHE_TEMP_KEY = "cache_temp";
        /// <summary>profile folders (aged file by file)</summary>
        public const string UUID_KEY = "profile_";
    }
}
