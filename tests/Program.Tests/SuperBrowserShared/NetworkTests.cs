/*
 * Checks the vendor HTTP clients against a loopback VendorServer and the two request decorators,
 * and parses a raw chunked, gzipped TCP response. xUnit makes a new instance for every test, so
 * each test gets its own server on a random port and its own temp folder. That folder becomes
 * Global.CONFIGPATH, with a devServer.xml that points the base API and the RPA log at the server.
 * Dispose stops the server and deletes the folder. Because the server is fresh each time,
 * server.Received holds only the current test's requests.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;
using SuperBrowserShared.Config;
using SuperBrowserShared.Network;
using Xunit;

namespace Program.Tests.SuperBrowserShared
{
    // The vendor clients talk to the loopback stand-in (stubs/VendorServer); QUAVITIX and the RPA log
    // find it through data\manual\devServer.xml under Global.CONFIGPATH, here a temp folder, COMM
    // through the local config file (sysconfig.cfg) that ServerApiConfig reads there.
    [Collection(nameof(NetworkTests))]
    public class NetworkTests : IDisposable
    {
        /// <summary>
        /// The port is 47000 plus the low ten bits of TickCount, so it lies between 47000 and
        /// 48023.
        /// </summary>
        private readonly VendorServer.VendorServer server = new VendorServer.VendorServer(47000 + (Environment.TickCount & 1023));
        /// <summary>
        /// The "N" format is 32 hex digits with no hyphens, which makes the folder name unique.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "vendor_" + Guid.NewGuid().ToString("N"));

        public NetworkTests()
        {
            Directory.CreateDirectory(Path.Combine(dir, "data", "manual"));
            // The RPA log address is the server URL plus "/rpa/log", which is the key its request
            // is filed under in Received.
            File.WriteAllText(Path.Combine(dir, "data", "manual", "devServer.xml"), "<DevServerInfo><SGBaseApi>" + server.Url +
                "</SGBaseApi><RPALogApi>" + server.Url + "/rpa/log</RPALogApi></DevServerInfo>");
            Global.CONFIGPATH = dir;
        }

        public void Dispose()
        {
            server.Dispose();
            // Recursive, so uploaded files and written config go with the folder.
            Directory.Delete(dir, true);
        }

        // Uploads one after another each get a connection, and a name with an ampersand or a quote reaches the server whole.
        [Fact]
        public void QuavitixPutsAToDoFileAtTheAddressTheServerGives()
        {
            // Uploads run one after another in the same test. The third name carries an
            // apostrophe, spaces and an ampersand.
            foreach (string name in new[] { "shot.png", "b.png", "it's a&b.png" })
            {
                string file = Path.Combine(dir, name);
                File.WriteAllText(file, "screenshot");

                Assert.True(QUAVITIXServerAPI.ToDoPutFile(file, out string s3Url, out _, null, out string uriType, out _));

                // The server gives back its /s3/ address with the name escaped by
                // EscapeDataString, so the name must have arrived whole for the two to match.
                Assert.Equal(server.Url + "/s3/" + Uri.EscapeDataString(name), s3Url);
                Assert.Equal("0", uriType);
                // Downloading that address returns the written text, which shows the bytes
                // themselves were stored.
                Assert.Equal("screenshot", new WebClient().DownloadString(s3Url));
            }
        }

        [Fact]
        public void QuavitixPostSendsItsFieldsAndCounts()
        {
            // The first post's answer is dropped. It is only there so that the second answer's
            // count reads 2.
            QUAVITIXServerAPI.Post("/media/check", "{\"url\":\"shop.example\"}");
            JObject answer = JObject.Parse(QUAVITIXServerAPI.Post("/media/check", "{\"url\":\"shop.example\"}"));

            Assert.Equal("shop.example", (string)answer["data"]["url"]);
            // 2 only if both posts reached the server.
            Assert.Equal(2, (int)answer["count"]);
        }

        [Fact]
        public void RpaLogPostsTheRecord()
        {
            string answer = RPALogAPI.Log("tag1", "open", "message");

            Assert.Equal("open", (string)JObject.Parse(answer)["data"]["action"]);
            // Received pairs each path with its parsed body; the tag has to be in the body sent to
            // the RPA log address.
            Assert.Equal("tag1", (string)server.Received.Single(r => r.Key == "/rpa/log").Value["tag"]);
        }

        [Fact]
        public void CommUploadsBrowsingHistoryToTheConfiguredServer()
        {
            // Written before ServerApiConfig.Init, which reads the COMM address from this file in
            // CONFIGPATH.
            File.WriteAllText(Path.Combine(dir, "sysconfig.cfg"), "{\"API_URL_PRE_CONFIG\":{\"COMM\":\"" + server.Url + "\"}}");
            ServerApiConfig.Init();

            string body = COMMServerAPI.BrowsingHistory("u1", "s1", "10.0.0.1", new[] { new { url = "shop.example" } });

            Assert.Equal("shop.example", (string)JObject.Parse(body)["data"]["history_list"][0]["url"]);
            // The store id s1 ends up in the path, and Single shows that only this one request was
            // made.
            Assert.Equal("/logon/0/store/s1/history", server.Received.Single().Key);
        }

        [Fact]
        public void FormalDecoratorPacksThePostAndUnpacksTheAnswer()
        {
            // The URL function leaves addresses unchanged. The answer is unpacked before it comes
            // back, so data.a can be read directly.
            string body = CSharpHttpRequestHelpers.Instance.Request("POST", server.Url + "/report", "{\"a\":1}", null,
                new FormalHttpDecorator(url => url, ""), out string status, out _, out _);

            // The status comes back as a string.
            Assert.Equal("200", status);
            Assert.Equal(1, (int)JObject.Parse(body)["data"]["a"]);
        }

        [Fact]
        public void BuryDecoratorEncryptsV100AndAServerErrorIsReported()
        {
            var bury = new BuryHttpDecorator();
            string body = CSharpHttpRequestHelpers.Instance.Request("POST", server.Url + "/bury", "{\"b\":2}", new string[][] { }, bury,
                out string status, out _, out _);

            Assert.Equal("200", status);
            Assert.Equal(2, (int)JObject.Parse(body)["data"]["b"]);
            // The server reads b as 2, so what the decorator packed was opened again on the server
            // side.
            Assert.Equal(2, (int)server.Received.Single().Value["b"]);

            // The same decorator on a path with nothing stored gives status 404. The server's
            // message comes back in the body and is also added to RequestErrorHolder.History.
            body = CSharpHttpRequestHelpers.Instance.Request("GET", server.Url + "/missing", "", null, bury, out status, out _, out _);
            Assert.Equal("404", status);
            Assert.Contains("nothing stored at /missing", body);
            // History is static and may hold entries from other tests, so the check looks for any
            // entry naming /missing.
            Assert.Contains(RequestErrorHolder.History, h => h.Contains("/missing") && h.Contains("nothing stored"));
        }

        [Fact]
        public void TcpResponseIsDechunkedThenUnzipped()
        {
            byte[] zipped = TcpClientHttpRequest.GZip.Compress("hello chunks");
            var body = new MemoryStream();
            // The gzip bytes are split into two chunks: the first 5 bytes, then the rest.
            foreach (var part in new[] { zipped.Take(5).ToArray(), zipped.Skip(5).ToArray() })
            {
                // Each chunk is written as its size in hex, CRLF, the bytes, then CRLF. The first
                // chunk starts with "5\r\n".
                byte[] size = Encoding.ASCII.GetBytes(part.Length.ToString("x") + "\r\n");
                body.Write(size, 0, size.Length);
                body.Write(part, 0, part.Length);
                body.Write(new byte[] { 13, 10 }, 0, 2);
            }
            // A zero-size chunk followed by an empty line ends the body; these are exactly 5
            // bytes.
            body.Write(Encoding.ASCII.GetBytes("0\r\n\r\n"), 0, 5);
            // The header block tells the response that its body is chunked and gzip-encoded.
            var response = new TcpClientHttpRequest.HttpResponse(new TcpClientHttpRequest { Action = "http" },
                Encoding.UTF8.GetBytes("HTTP/1.1 200 OK\r\nTransfer-Encoding: chunked\r\nContent-Encoding: gzip\r\n\r\n"));

            // The size lines sit between the gzip bytes, so they have to come out before the data
            // can be inflated.
            response.SetStream(body.ToArray());

            Assert.Equal("hello chunks", Encoding.UTF8.GetString(response.GetStream()));
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // In "a\r\r\n" the lone CR at index 1 is not followed by LF, so the first CRLF starts
            // at index 2.
            Assert.Equal(2, TcpClientHttpRequest.Utils.findBytes(Encoding.ASCII.GetBytes("a\r\r\n"), new byte[] { 13, 10 }, 0));
        }
    }
}
