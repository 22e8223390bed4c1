// Stand-in for the gateway ("acceleration") core program, core.exe, that PacGatewayMode starts.
// Argument: the name of the pipe it serves. It answers each '\0'-ended JSON request
// ({Action, Module, Data, RequestId}) with Status 200; StartCore opens its "mixed" inbound (a SOCKS5
// and HTTP forwarder, which also serves the core's web API under plain paths, e.g.
// v1/browser/removeProxy). Every request is appended to the StartCore log_path as "PIPE <Action>
// <json>" or "API <path> <body>".
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using Newtonsoft.Json.Linq;

namespace StandIn
{
    public static class Program
    {
        private static string logPath;
        private static Forwarder inbound;

        public static void Main(string[] args)
        {
            while (true)
            {
                using (var pipe = new NamedPipeServerStream(args[0], PipeDirection.InOut, 1, PipeTransmissionMode.Byte))
                {
                    pipe.WaitForConnection();
                    var message = new MemoryStream();
                    int b;
                    while ((b = pipe.ReadByte()) >= 0)
                    {
                        if (b != 0)
                        {
                            message.WriteByte((byte)b);
                            continue;
                        }
                        var reply = Encoding.UTF8.GetBytes(Handle(Encoding.UTF8.GetString(message.ToArray())) + "\0");
                        message.SetLength(0);
                        pipe.Write(reply, 0, reply.Length);
                        pipe.Flush();
                    }
                }
            }
        }

        private static string Handle(string json)
        {
            var request = JObject.Parse(json);
            var action = (string)request["Action"];
            if (action == "StartCore")
            {
                var data = (JObject)request["Data"];
                logPath = (string)data["log_path"];
                var options = data["Inbounds"][0];
                inbound = inbound ?? new Forwarder((string)options["host"], (int)options["port"]);
                inbound.Api = (method, path, body) =>
                {
                    Log("API " + path + " " + body);
                    return "{\"code\":0}";
                };
            }
            Log("PIPE " + action + " " + json);
            return new JObject { ["Action"] = action, ["Module"] = request["Module"], ["RequestId"] = request["RequestId"], ["Status"] = 200, ["StatusMsg"] = "ok" }.ToString(Newtonsoft.Json.Formatting.None);
        }

        private static void Log(string line)
        {
            if (logPath != null)
            {
                lock (typeof(Program)) File.AppendAllText(logPath, line.Replace("\n", " ") + "\n");
            }
        }
    }
}
