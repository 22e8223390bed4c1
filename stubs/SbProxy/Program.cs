// Stand-in for SbProxy.exe, the outside VPS proxy service that VpsProxyModule starts from CustomComponents
// and drives over JSON-RPC on TCP. It listens on a free loopback port, writes that port as its first line
// of output, serves one client and exits when that client goes. ImportIp takes "ip" or "ip:port" and keeps it
// in its list; a bad address or another method answers a JSON-RPC error. Nothing but the framework, as it is
// started from its own folder.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web.Script.Serialization;

namespace SbProxy
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Console.WriteLine(((IPEndPoint)listener.LocalEndpoint).Port);
            var imported = new List<string>();
            var json = new JavaScriptSerializer();
            using (Socket client = listener.AcceptSocket())
            {
                var buffer = new byte[1024000];
                int n;
                while ((n = client.Receive(buffer)) > 0)
                {
                    var request = json.Deserialize<Dictionary<string, object>>(Encoding.UTF8.GetString(buffer, 0, n));
                    var reply = new Dictionary<string, object> { ["jsonrpc"] = "2.0", ["id"] = request["id"] };
                    string ip = (request["params"] as Dictionary<string, object>)?.TryGetValue("parameter", out object p) == true ? p as string : null;
                    string[] parts = (ip ?? "").Split(':');
                    if (request["method"] as string == "ImportIp" && IPAddress.TryParse(parts[0], out _) && (parts.Length == 1 || parts.Length == 2 && ushort.TryParse(parts[1], out _)))
                    {
                        imported.Add(ip);
                        reply["result"] = imported;
                    }
                    else
                        reply["error"] = new Dictionary<string, object> { ["code"] = -32602, ["message"] = "bad request: " + request["method"] + " " + ip };
                    client.Send(Encoding.UTF8.GetBytes(json.Serialize(reply)));
                }
            }
        }
    }
}
