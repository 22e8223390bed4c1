using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VirtualFile.Interface.File;
using VirtualFile.Interface.OperationContext;

namespace VirtualFile.Windows.Engines
{
    /// <summary>
    /// Lock on one path, tracked by an entry in a dictionary that is shared with its owner.
    /// The same class serves the shared per-path lock (GetLock/EnterAsync/ReleaseFileLock) and the lock
    /// of an item of an engine (IsLocked/IsSelfLocked/ReleaseAsync).
    /// </summary>
    internal class FileLock : IDisposable
    {
        private readonly string userFileSystemPath;
        /// <summary>
        /// The same dictionary instance as the owner's list, so entries written here are visible
        /// across all locks.
        /// </summary>
        private readonly ConcurrentDictionary<string, bool> updateList;
        private readonly VirtualFile.Interface.ILogger logger;

        /// <summary>
        /// The shared lock of each path, as GetLock hands it out.
        /// </summary>
        private static readonly ConcurrentDictionary<string, FileLock> locks =
            new ConcurrentDictionary<string, FileLock>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// One owner at a time; EnterAsync waits for it.
        /// </summary>
        private readonly SemaphoreSlim gate = new SemaphoreSlim(1, 1);
        private int lockOwnerCount;

        private readonly IFileSystemItem item;

        internal FileLock(ConcurrentDictionary<string, bool> updateList, string userFileSystemPath, VirtualFile.Interface.ILogger logger)
        {
            this.updateList = updateList;
            this.userFileSystemPath = userFileSystemPath;
            this.logger = logger;
        }

        private FileLock(string userFileSystemPath)
        {
            this.userFileSystemPath = userFileSystemPath;
        }

        /// <summary>
        /// The lock of an item of the engine: the shared lock of its path, seen from the item.
        /// </summary>
        internal FileLock(Engine engine, IFileSystemItem item)
        {
            this.item = item;
            this.userFileSystemPath = item.FullPath;
            this.logger = engine?.logger;
        }

        /// <summary>
        /// The shared lock of the path.
        /// </summary>
        internal static FileLock GetLock(string path)
        {
            return locks.GetOrAdd(path, p => new FileLock(p));
        }

        private FileLock Shared => GetLock(userFileSystemPath);

        /// <summary>
        /// Set while the file is being opened for this lock's owner.
        /// </summary>
        internal bool IsOpening { get; set; }

        /// <summary>
        /// Number of owners holding the lock (0 or 1).
        /// </summary>
        internal int LockOwnerCount => Volatile.Read(ref Shared.lockOwnerCount);

        /// <summary>
        /// True while an owner holds the lock.
        /// </summary>
        internal bool IsActive => LockOwnerCount > 0;

        /// <summary>
        /// True while another process keeps the file open for writing, so it can't be opened to write now.
        /// </summary>
        internal bool IsWriteBlock
        {
            get
            {
                if (!System.IO.File.Exists(userFileSystemPath))
                    return false;
                try
                {
                    using (new FileStream(userFileSystemPath, FileMode.Open, FileAccess.ReadWrite, FileShare.Read | FileShare.Delete))
                        return false;
                }
                catch (IOException)
                {
                    return true;
                }
                catch (UnauthorizedAccessException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Waits for the lock and takes it; false, without waiting, when the path names no file or folder,
        /// and false when the operation is cancelled while waiting.
        /// </summary>
        internal async Task<bool> EnterAsync(IOperationContext operationContext)
        {
            if (!VirtualFile.Helper.FileHelper.Exists(userFileSystemPath))
                return false;
            var shared = Shared;
            try
            {
                await shared.gate.WaitAsync(operationContext?.CancellationToken ?? CancellationToken.None);
            }
            catch (OperationCanceledException)
            {
                return false;
            }
            Interlocked.Increment(ref shared.lockOwnerCount);
            return true;
        }

        /// <summary>
        /// Gives the lock back; does nothing when it isn't held.
        /// </summary>
        internal void ReleaseFileLock()
        {
            var shared = Shared;
            shared.IsOpening = false;
            if (Interlocked.CompareExchange(ref shared.lockOwnerCount, 0, 1) == 1)
                shared.gate.Release();
        }

        /// <summary>
        /// True when the item is locked by someone else: marked locked remotely while this client holds no lock on it.
        /// </summary>
        internal bool IsLocked()
        {
            return item is IFile file && file.LockModifier != LockMode.Unlocked && !IsSelfLocked();
        }

        /// <summary>
        /// True while this client holds the lock of the item's path.
        /// </summary>
        internal bool IsSelfLocked()
        {
            return IsActive;
        }

        internal Task ReleaseAsync()
        {
            ReleaseFileLock();
            return Task.CompletedTask;
        }

        private bool isDispose;
        public void Dispose()
        {
            if (isDispose)
                return;
            isDispose = true;
            updateList?.TryRemove(userFileSystemPath, out _);
        }
    }
}
