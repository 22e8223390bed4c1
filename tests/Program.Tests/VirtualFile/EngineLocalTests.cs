/*
 * Tests the local engine, which mirrors the Store folder into the user folder as placeholders. It
 * does so through driver calls on user paths (list, read, open, close, rename, delete, validate,
 * dehydrate) and then checks the remote files, placeholder states, file locks and engine states.
 * The constructor builds the store and starts an engine that records every state change, and the
 * fixture's Dispose releases it with the folder. Changes made outside the driver travel through
 * the engine's watchers asynchronously, so those tests poll with WaitFor, and driver reads that
 * the engine cancels are retried by Read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Vanara.PInvoke;
using VirtualFile;
using VirtualFile.Exceptions;
using VirtualFile.Helper;
using VirtualFile.Interface.OperationContext;
using VirtualFile.Windows.Engines;
using VirtualFile.Windows.Local;
using VirtualFile.Windows.Placeholder;
using VirtualFile.Windows.Remote;
using Xunit;
using static Vanara.PInvoke.CldApi;
using File = System.IO.File;

namespace Program.Tests.VirtualFile
{
    /// <summary>
    /// The local engine over a remote folder Store/ (two files and a subfolder).
    /// </summary>
    public class EngineLocalTests : EngineFixture<EngineLocal>
    {
        /// <summary>
        /// The remote folder this test's engine mirrors into the user folder.
        /// </summary>
        private readonly string store;
        /// <summary>
        /// Each state the engine reports, in the order reported.
        /// </summary>
        private readonly List<EngineState> states = new List<EngineState>();

        /// <summary>
        /// Tests use the instance xUnit builds, with deletes allowed.
        /// </summary>
        public EngineLocalTests() : this(true)
        {
        }

        /// <summary>
        /// The delete-refused test calls this directly to get a second engine with its own folders
        /// and CanDelete false.
        /// </summary>
        private EngineLocalTests(bool canDelete)
        {
            store = Path.Combine(dir, "Store");
            Directory.CreateDirectory(Path.Combine(store, "sub"));
            File.WriteAllText(Path.Combine(store, "a.txt"), "0123456789");
            File.WriteAllText(Path.Combine(store, "b.txt"), "hello");
            engine = new EngineLocal(new Settings { UserFileSystemRootPath = user, RemoteStorageRootPath = store, CanDelete = canDelete });
            // The handler is attached before Start so the Starting and Running changes are both
            // recorded.
            engine.StateChanged += (s, e) => states.Add(e.NewState);
            engine.Start();
        }

        /// <summary>
        /// A read the engine cancels because the file just changed (the listing's own events) is read again.
        /// </summary>
        internal static byte[] Read(string path, long offset, long length)
        {
            // The loop has no end condition: it ends on a successful read or on an exception.
            for (var i = 0; ; i++)
            {
                try
                {
                    return CfDriverRead(path, offset, length);
                }
                catch (IOException) when (i < 5)
                {
                    Thread.Sleep(200);
                }
            }
        }

        /// <summary>
        /// Mono checks file sharing after opening, so a file the engine is copying may refuse a read or
        /// write for a moment: that counts as not yet. A condition that writes is met once the effect is
        /// seen (and written again each second): the engine's watchers may start after the first write.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            var done = false;
            // There are up to 100 tries 100 ms apart, about 10 seconds, before the assertion
            // fails.
            for (var i = 0; i < 100 && !done; i++)
            {
                try
                {
                    done = condition();
                }
                catch (IOException)
                {
                }
                if (!done)
                    Thread.Sleep(100);
            }
            Assert.True(done);
        }

        private class Cancelled : IOperationContext
        {
            public IDictionary<string, object> Items { get; } = new Dictionary<string, object>();
            /// <summary>
            /// The token is already cancelled, so any wait on it gives up at once.
            /// </summary>
            public CancellationToken CancellationToken => new CancellationToken(true);
        }

        [Fact]
        public void Start_registers_and_connects_the_sync_root_and_Stop_ends_it()
        {
            // The states were recorded during construction, before any test code ran.
            Assert.Equal("Starting,Running", string.Join(",", states));
            Assert.True(Registrar.IsRegistered(user));
            engine.Stop();
            Assert.Equal(EngineState.Stopped, engine.State);
            // Once stopped, a driver call on the root throws instead of being served.
            Assert.Throws<InvalidOperationException>(() => CfDriverListFolder(user));
        }

        [Fact]
        public void A_listing_creates_the_placeholders_and_a_read_returns_the_remote_bytes_at_the_offset()
        {
            CfDriverListFolder(user);
            Assert.True(PlaceholderItem.IsPlaceholder(Path.Combine(user, "a.txt")));
            Assert.True(PlaceholderItem.IsPlaceholder(Path.Combine(user, "b.txt")));
            Assert.True(Directory.Exists(Path.Combine(user, "sub")));

            // Offset 3 and length 4 of "0123456789" give the characters at positions 3 to 6,
            // "3456".
            Assert.Equal("3456", Encoding.ASCII.GetString(Read(Path.Combine(user, "a.txt"), 3, 4)));
        }

        [Fact]
        public void A_whole_read_hydrates_the_file_which_validates_and_dehydrates_again()
        {
            CfDriverListFolder(user);
            var a = Path.Combine(user, "a.txt");
            Read(a, 0, 10);
            Assert.Equal("0123456789", File.ReadAllText(a));
            Assert.Equal(NTStatus.STATUS_SUCCESS, CfDriverValidate(a, 0, 10));

            // Dehydrating empties the local file to length 0 and leaves the Partial state set.
            Assert.Equal(NTStatus.STATUS_SUCCESS, CfDriverDehydrate(a));
            Assert.Equal(0, new FileInfo(a).Length);
            Assert.NotEqual(0u, (uint)(PlaceholderItem.GetItem(a).GetState() & PlaceholderState.Partial));
        }

        [Fact]
        public void Opening_a_file_takes_its_lock_and_closing_it_gives_it_back()
        {
            CfDriverListFolder(user);
            var a = Path.Combine(user, "a.txt");
            CfDriverOpen(a);
            // The lock is taken asynchronously after the open, so its state is polled.
            WaitFor(() => FileLock.GetLock(a).IsActive);
            // Another operation that gives up waiting for the lock leaves it with its holder.
            var other = (ClientNotificationsWindows)engine.ClientNotifications(a, null);
            // The already cancelled context makes LockAsync fail with ClientLockFailedException,
            // and GetResult blocks so the assertion finishes before the next line.
            Assert.ThrowsAsync<ClientLockFailedException>(() => other.LockAsync(false, new Cancelled())).GetAwaiter().GetResult();
            Assert.True(FileLock.GetLock(a).IsActive);
            CfDriverClose(a, false);
            WaitFor(() => !FileLock.GetLock(a).IsActive);
        }

        [Fact]
        public void A_rename_and_a_delete_reach_the_remote_folder_and_are_acknowledged()
        {
            CfDriverListFolder(user);
            // A rename through the driver moves the remote file and keeps its content.
            Assert.Equal(NTStatus.STATUS_SUCCESS, CfDriverRename(Path.Combine(user, "b.txt"), Path.Combine(user, "c.txt")));
            Assert.Equal("hello", File.ReadAllText(Path.Combine(store, "c.txt")));
            Assert.False(File.Exists(Path.Combine(store, "b.txt")));

            // The delete removes the file on both sides.
            Assert.Equal(NTStatus.STATUS_SUCCESS, CfDriverDelete(Path.Combine(user, "a.txt")));
            Assert.False(File.Exists(Path.Combine(store, "a.txt")));
            Assert.False(File.Exists(Path.Combine(user, "a.txt")));
        }

        [Fact]
        public void A_delete_the_permissions_forbid_is_refused()
        {
            // The using block releases this second engine and its folder at the end of the block.
            using (var locked = new EngineLocalTests(false))
            {
                CfDriverListFolder(locked.user);
                Assert.NotEqual(NTStatus.STATUS_SUCCESS, CfDriverDelete(Path.Combine(locked.user, "a.txt")));
                Assert.True(File.Exists(Path.Combine(locked.store, "a.txt")));
                Assert.True(File.Exists(Path.Combine(locked.user, "a.txt")));
            }
        }

        [Fact]
        public void A_file_added_moved_and_deleted_in_the_remote_folder_is_so_locally()
        {
            var local = Path.Combine(user, "new.txt");
            var tries = 0;
            WaitFor(() =>
            {
                // The write is repeated on every tenth try, once a second, in case the watchers
                // started after the first write.
                if (tries++ % 10 == 0)
                    File.WriteAllText(Path.Combine(store, "new.txt"), "new");
                return File.Exists(local) && PlaceholderItem.IsPlaceholder(local);
            });

            File.Move(Path.Combine(store, "new.txt"), Path.Combine(store, "moved.txt"));
            // A remote move shows up as the new name present and the old local name gone.
            WaitFor(() => File.Exists(Path.Combine(user, "moved.txt")) && !File.Exists(local));
            File.Delete(Path.Combine(store, "moved.txt"));
            WaitFor(() => !File.Exists(Path.Combine(user, "moved.txt")));
        }

        [Fact]
        public void A_file_made_locally_reaches_the_remote_folder()
        {
            var remote = Path.Combine(store, "local.txt");
            var tries = 0;
            WaitFor(() =>
            {
                // The local file is rewritten once a second until the remote copy exists with the
                // same text.
                if (tries++ % 10 == 0)
                    File.WriteAllText(Path.Combine(user, "local.txt"), "mine");
                return File.Exists(remote) && File.ReadAllText(remote) == "mine";
            });
        }
    }
}
