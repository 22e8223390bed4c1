using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using SuperBrowserCommonShared.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SuperBrowserShared.Model
{
    public static class BrowserBasicModel
    {
        public static class BrowserProfileModel
        {
            public static Dictionary<string, CoreType> CoreTypes { get; } = new Dictionary<string, CoreType>();

            public static CoreType GetCoreType(string browserId)
            {
                return CoreTypes.TryGetValue(browserId, out CoreType coreType) ? coreType : CoreType.Blink;
            }
        }

        public static class SAppRunModel
        {
            public static string CefExecuteName => Path.GetFileNameWithoutExtension(PlatformConfigModel.avo.WhsCoreExe);

            // 清理数据时同时运行的内核进程上限
            public static int DeleteMaxNumByCore(CoreType coreType)
            {
                return 20;
            }
        }
    }
}
