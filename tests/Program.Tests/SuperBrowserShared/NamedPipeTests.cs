using System;
using WinSuperBrowserShared;
using Xunit;

namespace Program.Tests.SuperBrowserShared
{
    public class NamedPipeTests
    {
        // A request gets the server's reply through the reply callback; a second client, after
        // the first has gone, still finds a listener.
        [Fact]
        public void Request_GetsReply_AndClientsOneAfterAnotherGetThrough()
        {
            var name = "sb16_pipe_" + Guid.NewGuid().ToString("N");
            var server = new NamedPipeServer(name, (data, reply) => reply("re:" + data));
            server.AsyncStartPipeServer();
            try
            {
                foreach (var text in new[] { "one", "二" })
                {
                    using (var client = new NamedPipeClient(name, null, true, 1))
                    {
                        Assert.True(client.SendMessage(text));
                        Assert.Equal("re:" + text, client.ReadPipeClient());
                    }
                }
            }
            finally
            {
                server.StopPipeServer();
            }
        }
    }
}
