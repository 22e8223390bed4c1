/*
 * Sends messages to plugins over the injected socket, but the only method always returns false.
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
    public static class CefProcessMsgScriptManage
    {
        // 通过注入的 socket 发送到插件：这里没有注入的 socket，交给窗口消息
        public static bool SendThroughInjectedSocket(string browserId, int port, string key, CoreType coreType, JObject msg)
        {
            return false;
        }
    }
}
