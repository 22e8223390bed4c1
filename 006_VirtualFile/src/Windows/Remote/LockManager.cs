/*
 * Holds one remote path's lock mode and the server's lock in memory. Each setter changes its
 * property and, when asked, stores this whole object in the ExternalDataManager under the remote
 * path, so the stored entry carries both values as they stand at that call. WorkingServerLockInfo
 * returns the server lock as a finished task, but only while the lock's timeout has not run out.
 */
using System.Threading.Tasks;
using VirtualFile.Windows.FullSync;

namespace VirtualFile.Windows.Remote
{
    /// <summary>
    /// The lock state of one remote path (mode and the server's lock), kept in the engine's ExternalDataManager.
    /// </summary>
    public class LockManager
    {
        private readonly string tag;
        private readonly ExternalDataManager externalDataManager;
        private readonly string remoteStoragePath;

        public LockManager(string tag, ExternalDataManager externalDataManager, string remoteStoragePath)
        {
            this.tag = tag;
            this.externalDataManager = externalDataManager;
            this.remoteStoragePath = remoteStoragePath;
        }

        public LockMode LockMode { get; private set; } = LockMode.Unlocked;

        public ServerLockInfo ServerLockInfo { get; private set; }

        /// <summary>
        /// The server's lock while it is in force, else null.
        /// </summary>
        public Task<ServerLockInfo> WorkingServerLockInfo()
        {
            // An expired lock stays in ServerLockInfo, so callers that need a lock in force come
            // through here and get null.
            return Task.FromResult(ServerLockInfo != null && ServerLockInfo.IsWorking ? ServerLockInfo : null);
        }

        public Task SetServerLockInfo(ServerLockInfo serverLockInfo, bool writeToStorage)
        {
            ServerLockInfo = serverLockInfo;
            return Write(writeToStorage);
        }

        public Task SetLockMode(LockMode lockMode, bool writeToStorage)
        {
            LockMode = lockMode;
            return Write(writeToStorage);
        }

        private Task Write(bool writeToStorage)
        {
            // With writeToStorage false only the in-memory value changes, and the stored entry
            // keeps its earlier state until a later write.
            if (writeToStorage)
                externalDataManager.Set(remoteStoragePath, this);
            return Task.CompletedTask;
        }
    }
}
