using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Model.NetChannel.Channel
{
    /// <summary>
    /// The group line's state and its way out: LocProxy (beside the exe) serves the browser on Port and goes out by the
    /// working lines' local proxies, or directly (local acceleration) when there are none. It follows LocProxy.json beside it.
    /// </summary>
    public partial class GroupChannel
    {
        public PrimaryCommand primaryCommand { get; set; } = new PrimaryCommand();
        public ProxyInfo ProxyInfo { get => proxyInfo; set => proxyInfo = value; }
        public int Port { get; private set; }
        public bool isForceVpn { get; set; }
        public int timeout { get; set; } = int.MaxValue;
        public WorkStatus mWorkStatus { get; private set; }
        private InitStatus mInitStatus;
        private bool mProcessFlag;
        private bool mProcessCheckFlag;
        private bool mNoReplay;
        private UriInfo uriInfoHandle;

        /// <summary>
        /// True when any of the three package names contains "vip" in any case; for example,
        /// SubPackage "Pro-VIP" counts and null names are skipped.
        /// </summary>
        private bool IsVipUser => VeryConfig.IsVeryVip(proxyInfo.Package, proxyInfo.SubPackage, proxyInfo.AndroidPackage);

        private static string ObjToJson(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        /// <summary>
        /// Builds a compact failure reply; for example, reason "timeout" gives
        /// {"status":"fail","msg":"timeout"}.
        /// </summary>
        private static string m2s_fail(string reason)
        {
            return new JObject { ["status"] = "fail", ["msg"] = reason }.ToString(Formatting.None);
        }

        private void UpdateLocalProxyConfig()
        {
            // The port is chosen only once, so later rewrites and restarts keep the browser on the
            // same port.
            if (Port == 0)
            {
                Port = new Query().GetAvailablePort();
            }
            // An empty map writes an empty lines array, which the comment above treats as going
            // out directly.
            var lines = new JArray(mProxyConfigMap.Values.Select(c => new JObject { ["type"] = c.ConfigType, ["port"] = c.Port }));
            Utils.WriteFileSave(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, mProcessName + ".json"), new JObject { ["port"] = Port, ["lines"] = lines }.ToString());
        }

        private NetModel GenerateStartUpProxyPath()
        {
            // The file is rewritten before the address is built, so the port in the file and the
            // returned address agree.
            UpdateLocalProxyConfig();
            uriInfoHandle = new UriInfo { scheme = ProxyType.http, ip = "127.0.0.1", port = Port };
            return uriInfoHandle.GetAddlNetModel();
        }

        private void ManualRestart()
        {
            Start();
        }
    }
}
