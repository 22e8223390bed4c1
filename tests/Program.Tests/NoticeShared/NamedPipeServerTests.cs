using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using NoticeShared;
using Xunit;

namespace Program.Tests.NoticeShared
{
    public class NamedPipeServerTests
    {
        // LoadingUI's heartbeat client writes "EncryptMsg(msg) + '\0'" straight onto a raw pipe stream,
        // so several messages can reach the server in one read.
        [Fact]
        public void Server_SplitsMessagesOfOneWrite_AndReportsTheDisconnect()
        {
            var name = "pipe_" + Guid.NewGuid().ToString("N");
            var got = new BlockingCollection<string>();
            var server = new NamedPipeServer(name, got.Add);
            server.AsyncStartPipeServer();
            try
            {
                using (var raw = new NamedPipeClientStream($"{Process.GetCurrentProcess().SessionId}_{name}"))
                {
                    raw.Connect(10000);
                    var bytes = Encoding.UTF8.GetBytes(EncryptionHelpers.EncryptMsg("heartbeat") + '\0' + EncryptionHelpers.EncryptMsg("{\"type\":2,\"process\":40}") + '\0');
                    raw.Write(bytes, 0, bytes.Length);
                    raw.Flush();
                }

                Assert.True(got.TryTake(out var first, 10000));
                Assert.True(got.TryTake(out var second, 10000));
                Assert.True(got.TryTake(out var closed, 10000));
                Assert.Equal(new[] { "heartbeat", "{\"type\":2,\"process\":40}", "" }, new[] { first, second, closed });
            }
            finally
            {
                server.StopPipeServer();
            }
        }

        // A client that connects while another connection is served is taken by the listener made
        // ready before it, so every message SendMessage reports as sent reaches the callback, in order
        // per client; a stop while a connection is served ends both listeners.
        [Fact]
        public void Server_ReceivesEverySentMessage_OfClientsTakingTurns_AndStopsListening()
        {
            var name = "pipe_" + Guid.NewGuid().ToString("N");
            var got = new BlockingCollection<string>();
            var server = new NamedPipeServer(name, s => { if (s != "") got.Add(s); });
            server.AsyncStartPipeServer();
            var a = new NamedPipeClient(name);
            var b = new NamedPipeClient(name);
            try
            {
                for (var i = 0; i < 50 && !a.SendMessage("a0"); i++) Thread.Sleep(100);
                Assert.True(b.SendMessage("b0"));
                for (var i = 1; i < 10; i++)
                    Assert.True(a.SendMessage("a" + i) & b.SendMessage("b" + i));
                a.Dispose();

                var seen = new List<string>();
                while (seen.Count < 20 && got.TryTake(out var s, 10000)) seen.Add(s);
                Assert.Equal(Enumerable.Range(0, 10).Select(i => "a" + i), seen.Where(s => s[0] == 'a'));
                Assert.Equal(Enumerable.Range(0, 10).Select(i => "b" + i), seen.Where(s => s[0] == 'b'));

                server.StopPipeServer();
                using (var late = new NamedPipeClient(name))
                    Assert.False(late.SendMessage("late"));
            }
            finally
            {
                b.Dispose();
                server.StopPipeServer();
            }
        }
    }
}
