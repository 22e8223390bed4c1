using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;

namespace SuperBrowserShared.Model
{
    public static class DataPathHelper
    {
        public static string GetAppDataDirectory()
        {
            return SuperBrowserAppInfo.Root;
        }
    }
}
