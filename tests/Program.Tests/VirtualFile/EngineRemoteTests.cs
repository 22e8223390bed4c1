/*
 * Tests a WebDAV-backed engine against a loopback WebDAV server. The constructor seeds alice/ with
 * a.txt, holding the ten ASCII digits, and an empty subfolder sub, then starts the engine with the
 * local root `user` mapped to that folder. Tests either act on the local side through driver calls
 * or the file system and then check the server's on-disk copy in `store`, or act on the server
 * through a second WebDAV client and poll the local folder. PutElsewhere and LockShownElsewhere
 * play another client so lock state can be seen from outside the engine. Until and the inline
 * loops poll because changes on either side arrive asynchronously.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Vanara.PInvoke;
using System.Net;
using System.Net.NetworkInformation;
using VirtualFile;
using VirtualFile.Interface.OperationContext;
using VirtualFile.Windows;
using VirtualFile.Windows.FileSystem;
using VirtualFile.Windows.Placeholder;
using VirtualFile.Windows.Remote;
using Xunit;
using static Vanara.PInvoke.CldApi;
using File = System.IO.File;

namespace Program.Tests.VirtualFile
{
    /// <summary>
    /// The WebDAV engine over the loopback WebDAV server's folder alice/ (a file and a subfolder).
    /// </summary>
    public class EngineRemoteTests : EngineFixture<EngineRemote>
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own server and freshly
        /// seeded data.
        /// </summary>
        private readonly DavServer server = new DavServer();
        /// <summary>
        /// The server's on-disk copy of alice/, read directly so a check does not depend on the
        /// WebDAV path under test.
        /// </summary>
        private readonly string store;

        public EngineRemoteTests()
        {
            store = Path.Combine(server.Data, "alice");
            using (var dav = new WebDav.WebDavClient(new Uri(server.Url)))
            {
                // The order matters: alice must exist before alice/sub and alice/a.txt can be
                // created inside it, and each Wait blocks so the engine starts only on fully
                // seeded data.
                dav.MkcolAsync("alice").Wait();
                dav.MkcolAsync("alice/sub").Wait();
                dav.PutAsync("alice/a.txt", new MemoryStream(Encoding.ASCII.GetBytes("0123456789"))).Wait();
            }
            engine = new EngineRemote(new Settings { UserFileSystemRootPath = user, RemoteStorageRootPath = server.Url + "alice" });
            engine.Start();
        }

        public override void Dispose()
        {
            // The server is disposed last, after the base fixture's teardown has run.
            base.Dispose();
            server.Dispose();
        }

        [Fact]
        public void A_listing_creates_the_placeholders_and_a_read_returns_the_server_bytes_at_the_offset()
        {
            CfDriverListFolder(user);
            Assert.True(PlaceholderItem.IsPlaceholder(Path.Combine(user, "a.txt")));
            Assert.True(Directory.Exists(Path.Combine(user, "sub")));

            // Offset 3 with length 4 over "0123456789" gives "3456". Length 100 runs past the end
            // and comes back clipped to the seven bytes "3456789".
            Assert.Equal("3456", Encoding.ASCII.GetString(EngineLocalTests.Read(Path.Combine(user, "a.txt"), 3, 4)));
            Assert.Equal("3456789", Encoding.ASCII.GetString(EngineLocalTests.Read(Path.Combine(user, "a.txt"), 3, 100)));
        }
    
        [Fact]
        public void A_rename_and_a_delete_reach_the_server()
        {
            CfDriverListFolder(user);
            Assert.Equal(NTStatus.STATUS_SUCCESS, CfDriverRename(Path.Combine(user, "a.txt"), Path.Combine(user, "c.txt")));
            // The renamed file on the server must keep all ten bytes under the new name.
            Assert.Equal("0123456789", File.ReadAllText(Path.Combine(store, "c.txt")));
            Assert.False(File.Exists(Path.Combine(store, "a.txt")));

            Assert.Equal(NTStatus.STATUS_SUCCESS, CfDriverDelete(Path.Combine(user, "sub")));
            Assert.False(Directory.Exists(Path.Combine(store, "sub")));
        }

        private HttpStatusCode PutElsewhere()
        {
            // Acts as a second client writing one byte over a.txt and returns the HTTP status.
            // GetResponse throws WebException for error statuses, so the filtered catch returns
            // those codes too. Failures with no response at all still propagate.
            var put = WebRequest.Create(server.Url + "alice/a.txt");
            put.Method = "PUT";
            // A connection of its own: a pooled one may be left from an earlier server on the same port.
            put.ConnectionGroupName = Guid.NewGuid().ToString();
            using (var body = put.GetRequestStream())
                body.Write(new byte[] { 1 }, 0, 1);
            try
            {
                using (var response = (HttpWebResponse)put.GetResponse())
                    return response.StatusCode;
            }
            catch (WebException e) when (e.Response != null)
            {
                return ((HttpWebResponse)e.Response).StatusCode;
            }
        }

        private bool LockShownElsewhere()
        {
            var propfind = WebRequest.Create(server.Url + "alice/a.txt");
            propfind.Method = "PROPFIND";
            // Depth 0 limits PROPFIND to the file itself. A held lock shows as an activelock
            // element in the returned XML.
            propfind.Headers["Depth"] = "0";
            using (var response = new StreamReader(propfind.GetResponse().GetResponseStream()))
                return response.ReadToEnd().Contains("activelock");
        }

        [Fact]
        public void An_open_file_is_locked_on_the_server_until_it_is_closed()
        {
            CfDriverListFolder(user);
            CfDriverOpen(Path.Combine(user, "a.txt"));
            // Polled because the server lock can appear after the open call has returned.
            Until(LockShownElsewhere);
            // 423 is WebDAV's Locked status: another client's PUT is refused while the engine
            // holds the lock.
            Assert.Equal((HttpStatusCode)423, PutElsewhere());

            CfDriverClose(Path.Combine(user, "a.txt"), false);
            Until(() => !LockShownElsewhere());
            // Once the lock is gone the same PUT overwrites the existing resource and gets 204 No
            // Content.
            Assert.Equal(HttpStatusCode.NoContent, PutElsewhere());
        }

        [Fact]
        public void A_write_on_the_state_last_seen_reaches_the_server_and_one_on_a_stale_ETag_is_refused()
        {
            var item = (VirtualFileLock)engine.CreateFileSystemItemLock(Path.Combine(user, "a.txt"));
            // The ETag in the item's current metadata is the server state last seen, which the
            // first write must match.
            var etag = ((FileSystemItemMetadata)item.Meta).ETag;
            item.WriteAsync(new FileMetadata { ETag = etag }, new MemoryStream(Encoding.ASCII.GetBytes("mine"))).Wait();
            Assert.Equal("mine", File.ReadAllText(Path.Combine(store, "a.txt")));

            // The first write changed the server's ETag, so reusing the old one must fail and
            // leave "mine" in place.
            Assert.ThrowsAny<Exception>(() => { item.WriteAsync(new FileMetadata { ETag = etag }, new MemoryStream(Encoding.ASCII.GetBytes("stale"))).Wait(); });
            Assert.Equal("mine", File.ReadAllText(Path.Combine(store, "a.txt")));
        }
    
        // A read that the server refuses gives its connection back: the next reads take the same one.
        [Fact]
        public void A_failed_read_gives_its_connection_back()
        {
            var none = (VirtualFileLock)engine.CreateFileSystemItemLock(Path.Combine(user, "none.txt"));
            // none.txt is not on the server, so every read is refused. This first read opens the
            // connection that the baseline count then includes.
            none.ReadAsync(new MemoryStream(), 0, 4, new ReadContext(), null).Wait();
            var open = OpenConnections();
            for (var i = 0; i < 5; i++)
                none.ReadAsync(new MemoryStream(), 0, 4, new ReadContext(), null).Wait();
            Assert.Equal(open, OpenConnections());
        }

        /// <summary>
        /// Counts established TCP connections to the server's port across the whole machine, not
        /// only those of this process.
        /// </summary>
        private int OpenConnections() => IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections().Count(c => c.RemoteEndPoint.Port == server.Port && c.State == TcpState.Established);

        private class ReadContext : ITransferDataOperationContext
        {
            /// <summary>
            /// The log keys describe the same read the test issues: none.txt, offset 0, length 4.
            /// </summary>
            public IDictionary<string, object> Items { get; } = new Dictionary<string, object> { [VirtualFileManager.InternalItemPathLogKey] = "none.txt", [VirtualFileManager.InternalOffsetLogKey] = 0L, [VirtualFileManager.InternalLengthLogKey] = 4L };
            public CancellationToken CancellationToken => CancellationToken.None;
            public long OptionalFileOffset => 0;
            public long OptionalLength => 0;
            public long FileSize => 0;
        }

        [Fact]
        public void A_file_and_a_folder_made_locally_reach_the_server()
        {
            Directory.CreateDirectory(Path.Combine(user, "dir"));
            File.WriteAllText(Path.Combine(user, "local.txt"), "mine");
            // Polls up to 50 × 100 ms. Comparing the content as well as existence waits out the
            // moment where local.txt is on the server but not yet written.
            for (var i = 0; i < 50 && !(Directory.Exists(Path.Combine(store, "dir")) && File.Exists(Path.Combine(store, "local.txt")) && File.ReadAllText(Path.Combine(store, "local.txt")) == "mine"); i++)
                System.Threading.Thread.Sleep(100);
            Assert.True(Directory.Exists(Path.Combine(store, "dir")));
            Assert.Equal("mine", File.ReadAllText(Path.Combine(store, "local.txt")));
        }

        [Fact]
        public void A_file_made_moved_and_deleted_on_the_server_by_another_client_is_seen_locally()
        {
            CfDriverListFolder(user);
            using (var dav = new WebDav.WebDavClient(new Uri(server.Url)))
            {
                dav.PutAsync("alice/new.txt", new MemoryStream(Encoding.ASCII.GetBytes("theirs"))).Wait();
                // The placeholder appears only once the engine has handled the server's change
                // notice.
                Until(() => PlaceholderItem.IsPlaceholder(Path.Combine(user, "new.txt")));
                Assert.Equal("theirs", Encoding.ASCII.GetString(EngineLocalTests.Read(Path.Combine(user, "new.txt"), 0, 6)));

                dav.MoveAsync("alice/new.txt", "alice/sub/moved.txt").Wait();
                // Mono moves a file by a link, then an unlink: for a moment it stands under both names.
                Until(() => File.Exists(Path.Combine(user, "sub", "moved.txt")) && !File.Exists(Path.Combine(user, "new.txt")));

                dav.DeleteAsync("alice/sub/moved.txt").Wait();
                // The final Assert.False restates the poll's outcome so the test fails by name if
                // the delete never arrives.
                Until(() => !File.Exists(Path.Combine(user, "sub", "moved.txt")));
                Assert.False(File.Exists(Path.Combine(user, "sub", "moved.txt")));
            }
        }

        // Up to 20 s: under the whole suite the thread pool that handles the notices is held for seconds at a time.
        private static void Until(Func<bool> done)
        {
            for (var i = 0; i < 200 && !done(); i++)
                System.Threading.Thread.Sleep(100);
            // Checking done once more after the loop lets a condition met on the last poll still
            // pass, and fails the test when time runs out.
            Assert.True(done());
        }

        [Fact]
        public void A_file_moved_in_keeps_its_time_on_the_server_and_a_listing_elsewhere_gives_it_back()
        {
            var time = new DateTime(2001, 2, 3, 4, 5, 6, DateTimeKind.Utc);
            // Moved in whole from outside: one event, one creation on the server.
            File.WriteAllText(user + "-dated.txt", "dated");
            File.SetLastWriteTimeUtc(user + "-dated.txt", time);
            File.Move(user + "-dated.txt", Path.Combine(user, "dated.txt"));
            using (var dav = new WebDav.WebDavClient(new Uri(server.Url)))
                for (var i = 0; i < 50 && !(dav.PropfindAsync("alice/dated.txt").Result.Resources.FirstOrDefault()?.Properties.TryGetValue("LOModifyTime", out var value) == true && value == "981173106"); i++)
                    System.Threading.Thread.Sleep(100);
            // A folder moved in whole keeps its time the same way.
            Directory.CreateDirectory(user + "-datedDir");
            Directory.SetLastWriteTimeUtc(user + "-datedDir", time);
            Directory.Move(user + "-datedDir", Path.Combine(user, "datedDir"));
            // Keeps the result of the last poll so the assert below can report whether the
            // folder's time arrived.
            var folderTime = false;
            using (var dav = new WebDav.WebDavClient(new Uri(server.Url)))
                for (var i = 0; i < 50 && !(folderTime = dav.PropfindAsync("alice/datedDir").Result.Resources.FirstOrDefault()?.Properties.TryGetValue("LOModifyTime", out var value) == true && value == "981173106"); i++)
                    System.Threading.Thread.Sleep(100);
            Assert.True(folderTime);

            var other = user + "-other";
            Directory.CreateDirectory(other);
            // A second engine with its own empty root lists the same remote folder. The write time
            // it gives back can only have come from the server.
            using (var second = new EngineRemote(new Settings { UserFileSystemRootPath = other, RemoteStorageRootPath = server.Url + "alice" }))
            {
                second.Start();
                CfDriverListFolder(other);
                Assert.Equal(time, File.GetLastWriteTimeUtc(Path.Combine(other, "dated.txt")));
            }
            // Runs after the second engine is disposed, so nothing still works in the folder.
            Directory.Delete(other, true);
        }
    }
}
