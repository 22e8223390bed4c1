using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace SuperBrowserShared.Model
{
    public static class BrowserManifestVersion
    {
        /// <summary>the oldest core version whose profiles are kept</summary>
        public static string Version { get; set; } = "100.0";
    }
}
