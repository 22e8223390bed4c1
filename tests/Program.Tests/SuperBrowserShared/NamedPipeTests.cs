using System;
using WinSuperBrowserShared;
using WinSuperBrowserShared.NamedPipe;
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
    
        // The pipe helper (NativeIMP.NamePipe): a server that answers each message it hears, a
        // client that sends two in a row and reads both answers.
        [Fact]
        public void Helper_ServerAnswersEachMessageOfAClient()
        {
            var name = "sb16_helper_" + Guid.NewGuid().ToString("N");
            var helper = new NamePipeHelper();
            helper.StartServer(name, pipe => pipe.Lisen(msg => pipe.Send("re:" + msg)));
            try
            {
                var client = helper.StartClient(name);
                client.Send("a");
                client.Send("б");
                Assert.Equal("re:a", client.Recv());
                Assert.Equal("re:б", client.Recv());
                ((IDisposable)client).Dispose();
            }
            finally
            {
                helper.StopServer(name);
            }
        }
    }
}
