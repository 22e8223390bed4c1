using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace SuperBrowserShared.Model
{
    public static class ConfigPathHelper
    {
        public static string ConfigFilePath()
        {
            return SuperBrowserAppInfo.Root;
        }
    }
}
