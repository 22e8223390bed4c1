using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SuperBrowser.Helper;
using SuperBrowserShared;
using Xunit;

namespace Program.Tests.SuperBrowserShared
{
    public class SensorsAnalysisTests
    {
        // Events are queued and, at the app's exit, posted as one JSON array to BaseConfig.SensorsUrl
        // (here an HttpListener on 127.0.0.1).
        [Fact]
        public void Events_ReachTheAnalyticsAddressAtExit()
        {
            // Binding port 0 picks a free port, released so the HttpListener can bind it.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/sa/";
            free.Stop();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                var received = new System.Collections.Generic.List<JToken>();
                Task.Run(() =>
                {
                    while (true)
                    {
                        var context = listener.GetContext();
                        var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                        lock (received)
                            received.AddRange(JArray.Parse(body));
                        context.Response.Close();
                    }
                });
                BaseConfig.SensorsUrl = url;
                var helper = new SensorsAnalysisHelper();
                helper.SetChannelId("c1", "store");
                // Start and end share the id "r1". They make one HttpRequest event whose
                // event_duration is the time between them, so it is never negative.
                helper.RecordHttpRequestStartEvent("r1");
                helper.RecordHttpRequestEndEvent("r1", "http://127.0.0.1/x", "200", null);
                // 1 HttpRequest + 8 page events + $AppEnd = 10 events. That is the count the
                // exit's post relies on.
                for (int i = 0; i < 8; i++)
                    helper.RecordCountEvent("page", new JObject { ["n"] = i });
                // The exit's event is the 10th, which starts the post itself; the exit waits for it.
                helper.OnExitApp();
                JToken[] events;
                lock (received)
                    events = received.ToArray();
                var request = events.First(e => (string)e["event"] == "HttpRequest");
                Assert.Equal("200", (string)request["properties"]["status_code"]);
                Assert.Equal("c1", (string)request["properties"]["syleza_channel"]);
                Assert.True((long)request["properties"]["event_duration"] >= 0);
                Assert.Equal(BaseConfig.UUId, (string)request["distinct_id"]);
                Assert.Equal(8, events.Count(e => (string)e["event"] == "page"));
                // $AppEnd is recorded last, after every queued event.
                Assert.Equal("$AppEnd", (string)events.Last()["event"]);
            }
        }
    }
}
