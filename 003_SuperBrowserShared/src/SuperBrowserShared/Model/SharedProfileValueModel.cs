/*
 * Answers per-browser profile lookups. The VPN lookup ignores browserId and always returns null,
 * so callers must handle a null result.
 */
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using SuperBrowserCommonShared.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SuperBrowserShared.Model
{
    public static class SharedProfileValueModel
    {
        // 环境所用的 VPN 标识（无）
        public static object GetVPNUnique(string browserId)
        {
            return null;
        }
    }
}
