/*
 * Maps a browser id to its core type and gives the core executable's name and the limit for
 * clearing data concurrently.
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
    public static class BrowserBasicModel
    {
        public static class BrowserProfileModel
        {
            // 工作台的启动页是其插件页，插件 id 按 SUPPERCORE 生成（BuiltinPluginModel.CreateWorkbenchPluginId），故工作台用 SUPPERCORE；
            // 其他环境为 Blink，启动信息带 coreType 时以其为准（BrowserManagerModel.OpenWebBrowser）
            public static CoreType GetCoreType(string browserId)
            {
                // Only the exact workbench id maps to SUPPERCORE; any other id, including null,
                // maps to Blink.
                return browserId == SuperBrowserShared.Browser.WorkbenchDataProvider.GetWorkbenchId() ? CoreType.SUPPERCORE : CoreType.Blink;
            }
        }

        public static class SAppRunModel
        {
            /// <summary>
            /// Drops the extension from the configured executable, so the default "browser.exe"
            /// gives "browser".
            /// </summary>
            public static string CefExecuteName => Path.GetFileNameWithoutExtension(PlatformConfigModel.Instance.WhsCoreExe);

            // 清理数据时同时运行的内核进程上限
            public static int DeleteMaxNumByCore(CoreType coreType)
            {
                // Always returns 20, whatever core type is passed.
                return 20;
            }
        }
    }
}
