using System;
using System.IO;
using System.Text;
using Vanara.PInvoke;
using VirtualFile;
using VirtualFile.Windows.Placeholder;
using VirtualFile.Windows.Remote;
using Xunit;
using static Vanara.PInvoke.CldApi;
using File = System.IO.File;

namespace Program.Tests.VirtualFile
{
    /// <summary>
    /// The WebDAV engine over the loopback WebDAV server's folder alice/ (a file and a subfolder), driven through
    /// the Cloud Filter stand-in's driver as the kernel filter would.
    /// </summary>
    public class EngineRemoteTests : IDisposable
    {
        private readonly DavServer server = new DavServer();
        private readonly string user = Path.Combine(Path.GetTempPath(), "vf-remote-" + Guid.NewGuid().ToString("N"));
        private readonly string store;
        private readonly EngineRemote engine;

        public EngineRemoteTests()
        {
            store = Path.Combine(server.Data, "alice");
            Directory.CreateDirectory(Path.Combine(store, "sub"));
            File.WriteAllText(Path.Combine(store, "a.txt"), "0123456789");
            Directory.CreateDirectory(user);
            engine = new EngineRemote(new Settings { UserFileSystemRootPath = user, RemoteStorageRootPath = server.Url + "alice" });
            engine.Start();
        }

        public void Dispose()
        {
            engine.Dispose();
            server.Dispose();
            Directory.Delete(user, true);
        }

        [Fact]
        public void A_listing_creates_the_placeholders_and_a_read_returns_the_server_bytes_at_the_offset()
        {
            CfDriverListFolder(user);
            Assert.True(PlaceholderItem.IsPlaceholder(Path.Combine(user, "a.txt")));
            Assert.True(Directory.Exists(Path.Combine(user, "sub")));

            Assert.Equal("3456", Encoding.ASCII.GetString(CfDriverRead(Path.Combine(user, "a.txt"), 3, 4)));
        }
    }
}
