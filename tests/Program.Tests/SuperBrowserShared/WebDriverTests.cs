using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using SuperBrowserShared.Global;
using SuperBrowserShared.Model;
using Xunit;

namespace Program.Tests.SuperBrowserShared
{
    // The web-driver server as "/runwebdriver PORT [http]" starts it: line commands start, list and stop a browser
    // through the browser manager and its core stand-in (stubs/BrowserCore); the HTTP channel answers a GET body.
    [Collection("SuperBrowserAppInfo")]
    public class WebDriverTests
    {
        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        // the channel listens on its own thread, so the first tries may be refused
        private static TcpClient ConnectOnceListening(int port)
        {
            TcpClient client = null;
            for (int i = 0; i < 50 && client == null; i++)
                try { client = new TcpClient("127.0.0.1", port); } catch (SocketException) { Thread.Sleep(100); }
            return client;
        }

        [Fact]
        public void LineCommandsStartListAndStopABrowser()
        {
            string root = Path.Combine(Path.GetTempPath(), "wd25_" + Guid.NewGuid().ToString("N"));
            BrowserManagerModelTests.InstallCore(root);
            XToolStatus.Reset();
            global::SuperBrowserCommonShared.Helpers.TaskHelpers.Init(true);
            BrowserManagerModel.Init();

            int port = FreePort();
            Assert.False(WebDriverRuntime.Check(new[] { "/runwebdriver" }));
            Assert.True(WebDriverRuntime.Check(new[] { "/runwebdriver", port.ToString() }));
            WebDriverRuntime.Run();
            using (var client = ConnectOnceListening(port))
            {
                var stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.UTF8);
                Action<string> write = text => { var bytes = Encoding.UTF8.GetBytes(text); stream.Write(bytes, 0, bytes.Length); };
                Func<string, JObject> call = line => { write(line + "\n"); return JObject.Parse(reader.ReadLine()); };
                // a bad command and half of the next one in one piece: the text after the last newline waits for the rest
                write("not json\n{\"action\":");
                Assert.Equal(-10002, (int)JObject.Parse(reader.ReadLine())["statusCode"]);
                var started = call("\"startBrowser\",\"browserId\":\"7201\",\"requestId\":\"r1\"}");
                Assert.Equal(0, (int)started["statusCode"]);
                Assert.Equal("r1", (string)started["requestId"]);
                int debuggingPort = (int)started["debuggingPort"];
                // the core answers on its debugging port once it has started listening
                string version = null;
                for (int i = 0; i < 150 && version == null; i++)
                    try { version = new WebClient().DownloadString($"http://127.0.0.1:{debuggingPort}/json/version"); }
                    catch (WebException) { Thread.Sleep(100); }
                Assert.Contains("Browser", version);
                var list = (JArray)call("{\"action\":\"getBrowserList\"}")["browserList"];
                Assert.Contains(list, it => (string)it["browserId"] == "7201" && (int)it["debuggingPort"] == debuggingPort);
                Assert.Equal(0, (int)call("{\"action\":\"stopBrowser\",\"browserId\":\"7201\"}")["statusCode"]);
                Assert.Null(BrowserManagerModel.FindBrowserProfile("7201", 0));
                Assert.Equal(-10005, (int)call("{\"action\":\"stopBrowser\"}")["statusCode"]);
            }
        }

        [Fact]
        public void SocketChannelKeepsACharacterThatAReadSplits()
        {
            int port = FreePort();
            var channel = new WebDriverSocketChannel();
            channel.Init(new[] { port.ToString() }, (client, line) => client.Send("got " + line));
            channel.Run();
            // 1023 ASCII bytes put the two bytes of "é" on both sides of the 1024-byte read
            string line = new string('a', 1023) + "é";
            using (var client = ConnectOnceListening(port))
            {
                var bytes = Encoding.UTF8.GetBytes(line + "\n");
                client.GetStream().Write(bytes, 0, bytes.Length);
                Assert.Equal("got " + line, new StreamReader(client.GetStream(), Encoding.UTF8).ReadLine());
            }
        }

        [Fact]
        public void HttpChannelPassesTheGetBodyAndRepliesToIt()
        {
            int port = FreePort();
            var channel = new WebDriverHttpChannel();
            channel.Init(new[] { port.ToString() }, (client, line) => client.Send("got " + line));
            channel.Run();
            // a GET with a body (as curl -X GET --data sends it); .NET's WebRequest refuses one, so it is written by hand
            string body = "{\"action\":\"getBrowserList\"}";
            using (var client = new TcpClient("127.0.0.1", port))
            {
                var bytes = Encoding.UTF8.GetBytes($"GET / HTTP/1.1\r\nHost: 127.0.0.1:{port}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n{body}");
                client.GetStream().Write(bytes, 0, bytes.Length);
                string reply = new StreamReader(client.GetStream()).ReadToEnd();
                Assert.StartsWith("HTTP/1.1 200", reply);
                Assert.EndsWith("\r\n\r\ngot " + body + "\n", reply);
            }
        }
    }
}
