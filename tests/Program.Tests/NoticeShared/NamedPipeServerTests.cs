using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO.Pipes;
using System.Text;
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
    }
}
