// The line-election server of the stand-in (ClientConfig.ElectLineUrl = <url>/line/elect): a line's node is
// registered with a PUT of "host:port" to /line/<name>; a POST (or GET ?key=) naming the line (its text, or the
// "node"/"key" of its JSON, or of the first entry of a JSON array) is answered with that node for the client's
// local proxies: {"status":"normal","ip":<host>,"config":{"server":"host:port","local_port":<a free port for the
// client's local proxy>},"outbounds":[…its socks server…]} (gost and v2ray read their part), or {"status":"none"}.
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace VendorServer
{
    public partial class VendorServer
    {
        private static int FreePort()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private string Elect(string text)
        {
            string name = text;
            try
            {
                JToken json = JToken.Parse(text);
                json = json is JArray array ? array.First() : json;
                name = (string)(json["node"] ?? json["key"]) ?? text;
            }
            catch (Newtonsoft.Json.JsonException) { }
            if (!stored.TryGetValue("/line/" + name, out byte[] node))
                return new JObject { ["status"] = "none" }.ToString();
            string[] hp = Encoding.UTF8.GetString(node).Trim().Split(':');
            var server = new JObject { ["address"] = hp[0], ["port"] = int.Parse(hp[1]) };
            return new JObject
            {
                ["status"] = "normal",
                ["ip"] = hp[0],
                ["config"] = new JObject { ["server"] = hp[0] + ":" + hp[1], ["local_port"] = FreePort() },
                ["outbounds"] = new JArray(new JObject { ["protocol"] = "socks", ["settings"] = new JObject { ["servers"] = new JArray(server) } }),
            }.ToString();
        }
    }
}
