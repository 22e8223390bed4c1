using System;
using System.Collections.Concurrent;
using System.IO;
using File = System.IO.File;
using System.Threading.Tasks;
using VirtualFile.Windows.Engines;
using VirtualFile.Windows.Filter;
using Xunit;

namespace Program.Tests.VirtualFile
{
    public class FileLockTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own temp folder, so tests running in parallel never share
        /// lock paths; Dispose removes it recursively.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "vf-lock-" + Guid.NewGuid().ToString("N"));

        public FileLockTests() => Directory.CreateDirectory(dir);

        public void Dispose() => Directory.Delete(dir, true);

        [Fact]
        public async Task EnterAsync_refuses_a_missing_path()
        {
            // A path that does not exist is refused with false rather than an exception.
            Assert.False(await FileLock.GetLock(Path.Combine(dir, "none.txt")).EnterAsync(null));
        }

        [Fact]
        public async Task A_second_owner_waits_until_the_first_releases()
        {
            var path = Path.Combine(dir, "a.txt");
            File.WriteAllText(path, "a");
            var first = FileLock.GetLock(path);
            Assert.True(await first.EnterAsync(null));
            Assert.True(first.IsActive);

            var second = FileLock.GetLock(path).EnterAsync(null);
            // 100 ms gives the second EnterAsync time to finish if it were not blocked; still
            // incomplete means it is waiting.
            await Task.Delay(100);
            Assert.False(second.IsCompleted);

            first.ReleaseFileLock();
            Assert.True(await second);
            // The first release hands the lock to the waiting owner, leaving one owner and keeping
            // the lock active until that owner releases too.
            Assert.Equal(1, first.LockOwnerCount);
            first.ReleaseFileLock();
            Assert.False(first.IsActive);
        }

        [Fact]
        public void SafeFileLock_hands_out_one_lock_per_path_until_disposed()
        {
            var safe = new SafeFileLock(null);
            var held = safe.GetFileLock("p");
            Assert.NotNull(held);
            // A path already held yields null instead of blocking.
            Assert.Null(safe.GetFileLock("p"));
            held.Dispose();
            using (var again = safe.GetFileLock("p"))
                Assert.NotNull(again);
        }

        [Fact]
        public void MsOffice_lock_file_tells_a_document_is_open()
        {
            var doc = Path.Combine(dir, "Book.xlsx");
            File.WriteAllText(doc, "");
            Assert.False(MsOfficeFilterHelper.IsMsOfficeLocked(doc));
            // Office keeps a "~$"-prefixed sibling while a document is open. Its presence marks
            // the document locked, and the lock file itself is kept out of sync.
            File.WriteAllText(Path.Combine(dir, "~$Book.xlsx"), "");
            Assert.True(MsOfficeFilterHelper.IsMsOfficeLocked(doc));
            Assert.True(MsOfficeFilterHelper.AvoidSync(Path.Combine(dir, "~$Book.xlsx")));
            Assert.False(MsOfficeFilterHelper.AvoidSync(doc));
        }
    }
}
