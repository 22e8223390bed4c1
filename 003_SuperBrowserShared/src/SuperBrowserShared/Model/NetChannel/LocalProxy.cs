using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Renci.SshNet;
using SuperBrowserShared.Util;

namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// The local proxies a group line goes out by, each on its own loopback port (the line's proxy id): gost and v2ray
    /// (programs beside the exe, tied to the client's life) and SSH dynamic forwarding (SSH.NET). -1 when one can't start.
    /// </summary>
    public static class LocalProxy
    {
        private static readonly ConcurrentDictionary<int, IDisposable> mProxies = new ConcurrentDictionary<int, IDisposable>();

        /// <summary>
        /// gost on the reply config's local_port (else a free port), forwarding to its server ("host:port") by its scheme
        /// (socks5 unless named).
        /// </summary>
        public static int LocalProxy_GOST(string content)
        {
            var config = JObject.Parse(content)["config"] as JObject ?? new JObject();
            int port = (int?)config["local_port"] ?? new Query().GetAvailablePort();
            return Run("gost.exe", $"-L=mixed://127.0.0.1:{port} -F={(string)config["scheme"] ?? "socks5"}://{config["server"]}", port);
        }

        /// <summary>
        /// v2ray with the elected config and a local socks inbound; hosts (the election and check servers) go out directly.
        /// </summary>
        public static int LocalProxy_VProxy(string command, string configFile, string logFile, string content, List<string> hosts)
        {
            int port = new Query().GetAvailablePort();
            var config = JObject.Parse(content);
            config["log"] = new JObject { ["access"] = logFile };
            config["inbounds"] = new JArray(new JObject { ["listen"] = "127.0.0.1", ["port"] = port, ["protocol"] = "socks" });
            config["routing"] = new JObject { ["rules"] = new JArray(new JObject { ["type"] = "field", ["domain"] = new JArray(hosts), ["outboundTag"] = "direct" }) };
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, configFile), config.ToString());
            var parts = command.Split(new[] { ' ' }, 2);
            return Run(parts[0], parts.Length > 1 ? parts[1] : "", port);
        }

        /// <summary>
        /// SSH dynamic forwarding through the first server (the arguments are JSON arrays, one entry a server).
        /// </summary>
        public static int LocalProxy_SSH(string serverip, string proxy_port, string uri_port, string server_port, string username, string password, string key)
        {
            try
            {
                int port = new Query().GetAvailablePort();
                var client = new SshClient((string)JArray.Parse(serverip)[0], (int)JArray.Parse(server_port)[0], (string)JArray.Parse(username)[0], (string)JArray.Parse(password)[0]);
                client.Connect();
                var forward = new ForwardedPortDynamic("127.0.0.1", (uint)port);
                client.AddForwardedPort(forward);
                forward.Start();
                mProxies[port] = client;
                return port;
            }
            catch (Exception e)
            {
                LogEx.e("LocalProxy", "ssh", e);
                return -1;
            }
        }

        public static void KillProcessById(int proxyId)
        {
            if (mProxies.TryRemove(proxyId, out IDisposable proxy))
            {
                (proxy as Process)?.Kill();
                proxy.Dispose();
            }
        }

        /// <summary>
        /// The port of a running local proxy whose program is named name (0: none).
        /// </summary>
        public static int PortOf(string name)
        {
            return mProxies.Where(p => p.Value is Process process && !process.HasExited && Path.GetFileNameWithoutExtension(process.StartInfo.FileName) == Path.GetFileNameWithoutExtension(name)).Select(p => p.Key).FirstOrDefault();
        }

        private static int Run(string program, string arguments, int port)
        {
            try
            {
                var process = Process.Start(new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, program), arguments) { UseShellExecute = false, CreateNoWindow = true });
                ProcessUtil.BindProcessToJob(process);
                mProxies[port] = process;
                return port;
            }
            catch (Exception e)
            {
                LogEx.e("LocalProxy", program, e);
                return -1;
            }
        }
    }
}
