using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;

namespace SuperBrowserShared.Model
{
    public static class ConfigHelper
    {
        // 浏览器连接的本地网关地址
        public static string GetIP2Connect(NetChannel.LocalGatewayConfig config)
        {
            return "127.0.0.1:" + config?.ProxyListenPort;
        }
    }
}
