using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Helpers;
using SuperBrowserShared.IPC;
using WebSocketSharp;
using Xunit;

namespace Program.Tests.SuperBrowserShared
{
    // The channels as Entrance starts them (TaskHelpers and SecurityHelper Init, PluginWSChannel.Start, OpenApiWSChannel.Init)
    // on free loopback ports; WebSocketSharp clients play the browser plugins and the Open-API peer.
    public class PluginWSChannelTests : IDisposable
    {
        /// <summary>
        /// Records each plugin message and answers with its "text" as "echo". As state observer it
        /// also counts the connects it is told of.
        /// </summary>
        class Observer : IPluginWSChannelObserver, IPluginWSStateObserver
        {
            public readonly BlockingCollection<JObject> Got = new BlockingCollection<JObject>();
            public readonly BlockingCollection<Client> Connected = new BlockingCollection<Client>();
            public JObject OnMessage(Client client, JObject msgInfo)
            {
                Got.Add(msgInfo);
                return new JObject { { "echo", msgInfo["text"] } };
            }
            public void OnClientConnect(Client client) => Connected.Add(client);
        }

        private readonly Observer observer = new Observer();

        /// <summary>
        /// xUnit builds a new instance per test, so the channels start and stop around every test.
        /// </summary>
        public PluginWSChannelTests()
        {
            TaskHelpers.Init(false);
            SecurityHelper.Init();
            PluginWSChannel.Start();
            OpenApiWSChannel.Init();
            PluginWSChannel.AddObserver(observer);
            PluginWSChannel.AddStateObserver(observer);
        }

        /// <summary>
        /// Observers are removed before Stop so a later test's channel never reports into this
        /// instance.
        /// </summary>
        public void Dispose()
        {
            PluginWSChannel.RemoveObserver(observer);
            PluginWSChannel.RemoveStateObserver(observer);
            PluginWSChannel.Stop();
        }

        static WebSocket Connect(int port, BlockingCollection<string> got)
        {
            var ws = new WebSocket("ws://127.0.0.1:" + port + "/");
            ws.OnMessage += (s, e) => got.Add(e.Data);
            ws.Connect();
            return ws;
        }

        /// <summary>
        /// Waits up to 10 s; a missing reply fails the test instead of hanging it.
        /// </summary>
        static JObject Take(BlockingCollection<string> got, Func<string, string> unpack)
        {
            Assert.True(got.TryTake(out var text, 10000));
            return JObject.Parse(unpack(text));
        }

        // Plugins register with their key, a message reaches the observer and its answer comes back
        // with the request id; a broadcast reaches both plugins; a late state observer is told of both.
        [Fact]
        public void PluginMessageReachesObserverAndIsAnswered_BroadcastReachesAll()
        {
            // The plugin key depends on the port the channel listens on.
            string key = PluginWSChannel.GetWSKey(PluginWSChannel.GetPort());
            // The lock the channel takes around SecurityHelper's shared AES transforms.
            var aes = typeof(Dictionary<string, ICryptoTransform>);
            Func<string, string> pack = text => { lock (aes) return SecurityHelper.AESEncryptString(text, key); };
            // The decrypted text can end in NUL characters, which JObject.Parse would reject.
            Func<string, string> unpack = text => { lock (aes) return SecurityHelper.AESDecryptString(text, key).TrimEnd('\0'); };

            var got1 = new BlockingCollection<string>();
            var got2 = new BlockingCollection<string>();
            using (var ws1 = Connect(PluginWSChannel.GetPort(), got1))
            using (var ws2 = Connect(PluginWSChannel.GetPort(), got2))
            {
                // Only b1 gives a tag, "main_1". So HasTagPre finds the "main" prefix for b1 and
                // nothing for b2.
                ws1.Send(pack("{\"type\":\"auth\",\"clientKey\":\"b1\",\"tag\":\"main_1\"}"));
                ws2.Send(pack("{\"type\":\"auth\",\"clientKey\":\"b2\"}"));
                // Each plugin's first reply is the auth result, read before any other message.
                Assert.Equal(true, (bool)Take(got1, unpack)["success"]);
                Assert.Equal(true, (bool)Take(got2, unpack)["success"]);
                Assert.True(PluginWSChannel.HasTagPre("b1", "main"));
                Assert.False(PluginWSChannel.HasTagPre("b2", "main"));

                // The request id "q1" must be copied onto the observer's answer.
                ws1.Send(pack("{\"type\":\"page\",\"requestId\":\"q1\",\"text\":\"hi\"}"));
                Assert.True(observer.Got.TryTake(out var msg, 10000));
                Assert.Equal("hi", (string)msg["text"]);
                var reply = Take(got1, unpack);
                Assert.Equal("hi", (string)reply["echo"]);
                Assert.Equal("q1", (string)reply["requestId"]);

                PluginWSChannel.SendMessageBrowserAll(new JObject { { "type", "notice" } });
                Assert.Equal("notice", (string)Take(got1, unpack)["type"]);
                Assert.Equal("notice", (string)Take(got2, unpack)["type"]);

                // A state observer added late is told at once of every client already connected,
                // here 2. It is removed right away so it gets nothing more.
                var late = new Observer();
                PluginWSChannel.AddStateObserver(late);
                PluginWSChannel.RemoveStateObserver(late);
                Assert.Equal(2, late.Connected.Count);
                // The first observer saw each connect once, not again through the late one.
                Assert.Equal(2, observer.Connected.Count);
            }
        }

        // An Open-API call (params: base64 JSON) is routed and answered on its socket with its request
        // id; an unknown api is answered "Not support"; params that don't decode get the error reply.
        [Fact]
        public void OpenApiCallIsRouted_MalformedOneGetsTheError()
        {
            // Open-API replies are base64 of UTF-8 JSON, not AES like the plugin port.
            Func<string, string> unpack = text => Encoding.UTF8.GetString(Convert.FromBase64String(text));
            string args = Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"headers\":{}}"));
            var got = new BlockingCollection<string>();
            using (var ws = Connect(PluginWSChannel.GetRemotPort(), got))
            {
                ws.Send("{\"requestId\":\"r1\",\"api\":\"getPresetScripts\",\"params\":\"" + args + "\"}");
                var reply = Take(got, unpack);
                Assert.Equal("r1", (string)reply["requestId"]);
                Assert.True((bool)reply["success"]);
                Assert.IsType<JArray>(reply["data"]);

                ws.Send("{\"requestId\":\"r2\",\"api\":\"nothing\",\"params\":\"" + args + "\"}");
                // An unknown api is answered with "Not support:" followed by its name.
                Assert.Equal("Not support:nothing", (string)Take(got, unpack)["text"]);

                // "{bad" is not base64. The reply still keeps "r3", with success false and a
                // non-empty text.
                ws.Send("{\"requestId\":\"r3\",\"api\":\"getPresetScripts\",\"params\":\"{bad\"}");
                reply = Take(got, unpack);
                Assert.Equal("r3", (string)reply["requestId"]);
                Assert.False((bool)reply["success"]);
                Assert.False(string.IsNullOrEmpty((string)reply["text"]));
            }
        }
    }
}
