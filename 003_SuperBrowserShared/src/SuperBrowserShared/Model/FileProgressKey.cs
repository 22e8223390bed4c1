using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace SuperBrowserShared.Model
{
    public static class FileProgressKey
    {
        /// <summary>a profile's key file: the core version it was made with</summary>
        public const string BROWSER_KEY_NAME = "browser.key";
    }
}
