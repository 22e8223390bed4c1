using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;

namespace SuperBrowserShared.Model
{
    public static class StoreCookieCenter
    {
        /// <summary>
        /// Hands the picked cookies to the system store; here they are kept in Uploaded (no store).
        /// </summary>
        public static string Uploaded { get; private set; }

        public static bool UploadCookieBySys(string cookies)
        {
            Uploaded = cookies;
            return cookies != null;
        }
    }
}
