// Stand-in for LocProxy.exe, the group line's local proxy that GroupChannel starts beside the client
// ("mode=group account=… acturl=… pexit=true"). It follows LocProxy.json beside itself, which the channel
// writes ({"port":P,"lines":[{"type","port"}]}): it serves the browser on 127.0.0.1:P and carries each
// connection to the first line's local proxy (127.0.0.1:<port>), or, with no line (local acceleration),
// forwards it itself (SOCKS5/HTTP). With pexit=true it ends when the program that started it ends.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace StandIn
{
    public static class LocProxy
    {
        public static void Main(string[] args)
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LocProxy.json");
            string parent = File.Exists("/proc/self/stat") ? "/proc/" + File.ReadAllText("/proc/self/stat").Split(' ')[3] : null;
            bool pexit = args.Contains("pexit=true");
            Forwarder server = null;
            JObject config = null;
            string seen = null;
            while (!pexit || parent == null || Directory.Exists(parent))
            {
                string text = File.Exists(file) ? File.ReadAllText(file) : null;
                if (text != null && text != seen)
                {
                    try
                    {
                        var next = JObject.Parse(text);
                        if (server == null || server.Port != (int)next["port"])
                        {
                            server?.Stop();
                            server = new Forwarder("127.0.0.1", (int)next["port"]);
                            server.Upstream = () => config["lines"].Select(l => "127.0.0.1:" + l["port"]).FirstOrDefault();
                        }
                        config = next;
                        seen = text;
                    }
                    catch (Exception) { }
                }
                Thread.Sleep(200);
            }
        }
    }
}
