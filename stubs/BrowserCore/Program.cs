// Stand-in for the browser core (Chromium/CEF) that BrowserManagerModel launches: a host program, not rebuilt.
// Takes --user-data-dir="DIR" and --remote-debugging-port=PORT (as BrowserClassifyUtil builds them), makes
// DIR/Default, answers GET /json/version and /json/list on 127.0.0.1:PORT, and stays alive until it is
// killed or sent GET /json/close.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

static class Program
{
    static int Main(string[] args)
    {
        string Arg(string name) => args.Where(a => a.StartsWith(name + "=")).Select(a => a.Substring(name.Length + 1).Trim('"')).FirstOrDefault();
        string dataDir = Arg("--user-data-dir");
        int port = int.Parse(Arg("--remote-debugging-port") ?? "0");
        string url = args.LastOrDefault(a => !a.StartsWith("--")) ?? "about:blank";
        if (dataDir == null)
        {
            Console.Error.WriteLine("no --user-data-dir");
            return 2;
        }

        Directory.CreateDirectory(Path.Combine(dataDir, "Default"));
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"DevTools listening on ws://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/devtools/browser");
        while (true)
        {
            using (TcpClient client = listener.AcceptTcpClient())
            using (NetworkStream stream = client.GetStream())
            {
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                string line = reader.ReadLine() ?? "";
                while (!string.IsNullOrEmpty(reader.ReadLine()))
                {
                }

                string path = line.Split(' ').Skip(1).FirstOrDefault() ?? "/";
                string body = path == "/json/version" ? $"{{\"Browser\":\"BrowserCore/1.0\",\"User-Data-Dir\":\"{dataDir.Replace("\\", "\\\\")}\",\"webSocketDebuggerUrl\":\"ws://127.0.0.1:{port}/devtools/browser\"}}"
                    : path == "/json/list" || path == "/json" ? $"[{{\"type\":\"page\",\"url\":\"{url}\"}}]"
                    : path == "/json/close" ? "closing" : null;
                string head = body == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK";
                byte[] data = Encoding.UTF8.GetBytes(body ?? "");
                byte[] header = Encoding.ASCII.GetBytes($"{head}\r\nContent-Type: application/json\r\nContent-Length: {data.Length}\r\nConnection: close\r\n\r\n");
                stream.Write(header, 0, header.Length);
                stream.Write(data, 0, data.Length);
                // Chromium's /json/close/{id} closes one target. Here a bare /json/close ends the
                // whole process.
                if (path == "/json/close")
                {
                    return 0;
                }
            }
        }
    }
}
