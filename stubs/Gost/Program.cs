// Stand-in for gost (gost.exe), the local proxy a group line goes out by (LocalProxy.LocalProxy_GOST):
// "-L=mixed://HOST:PORT -F=SCHEME://NODE:NPORT" listens on HOST:PORT and carries each connection as it is to
// the elected node (a proxy that speaks the client's protocol). Started as "-config FILE" it plays v2ray
// (LocalProxy_VProxy): it listens on inbounds[0].port and carries to outbounds[0]'s first server. It ends with the
// program that started it (the client ties it to its job).
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace StandIn
{
    public static class Gost
    {
        public static void Main(string[] args)
        {
            string listen, node;
            if (args[0] == "-config")
            {
                var config = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, args[1])));
                var server = config["outbounds"][0]["settings"]["servers"][0];
                listen = "127.0.0.1:" + config["inbounds"][0]["port"];
                node = server["address"] + ":" + server["port"];
            }
            else
            {
                listen = new Uri(args.First(a => a.StartsWith("-L=")).Substring(3)).Authority;
                node = new Uri(args.First(a => a.StartsWith("-F=")).Substring(3)).Authority;
            }
            var hp = listen.Split(':');
            new Forwarder(hp[0], int.Parse(hp[1])) { Upstream = () => node };
            string parent = File.Exists("/proc/self/stat") ? "/proc/" + File.ReadAllText("/proc/self/stat").Split(' ')[3] : null;
            while (parent == null || Directory.Exists(parent))
                Thread.Sleep(500);
        }
    }
}
