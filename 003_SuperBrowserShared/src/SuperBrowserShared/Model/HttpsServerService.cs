using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;

namespace SuperBrowserShared.Model
{
    /// <summary>
    /// The local HTTPS server's settings the cookie model hands on (its host and per-site rules).
    /// </summary>
    public class HttpsServerService
    {
        public static HttpsServerService HttpServer { get; } = new HttpsServerService();

        public string httpsHost;
        public Dictionary<string, string> teleRule = new Dictionary<string, string>();
    }
}
