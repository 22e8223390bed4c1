using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using VirtualFile.Interface.File;
using VirtualFile.Interface.OperationContext;
using VirtualFile.Helper;
using VirtualFile.Windows.FileSystem;
using VirtualFile.Windows.Placeholder;

namespace VirtualFile.Windows.Engines
{
    /// <summary>
    /// The remote operations a concrete engine (local folder, WebDAV) supplies; the filter dispatcher
    /// (SyncProvider) and the monitors call them.
    /// </summary>
    public abstract partial class Engine
    {
        protected Engine() : this(new Settings())
        {
        }

        /// <summary>
        /// The children of a folder in the remote storage.
        /// </summary>
        public abstract Task<IList<IFileSystemItem>> ListAsync(IFileSystemItem folder);

        /// <summary>
        /// The remote item of a local one; offset and length name the range the caller is about to read.
        /// </summary>
        public abstract IFileSystemItem Get(IFileSystemItem item, long offset = 0, long length = 0);

        /// <summary>
        /// A stream over the given range of the remote file.
        /// </summary>
        public abstract Stream getFile(IFileSystemItem item, long offset, long length);

        /// <summary>
        /// True when the range has to be fetched from the remote storage.
        /// </summary>
        public abstract bool NeedFetchData(long offset, long length);

        /// <summary>
        /// Locks the remote item for this client.
        /// </summary>
        public abstract Task acquireLockAsync(IFileSystemItem item);

        /// <summary>
        /// Gives back this client's lock of the remote item.
        /// </summary>
        public virtual Task releaseLockAsync(IFileSystemItem item)
        {
            return FileLock.GetLock(item.FullPath).ReleaseAsync();
        }

        public abstract Task MoveAsync(IFile oldFile, IFile newFile);

        public abstract Task MoveAsync(IFileSystemItem item, WindowsFileSystemItem targetParent, string targetName);

        public abstract Task DeleteAsync(IFileSystemItem item);

        public abstract Task DeleteAsync(string userFileSystemPath);

        /// <summary>
        /// Creates the local item in the remote storage; false when it was not done.
        /// </summary>
        public abstract Task<bool> CreateAsync(string userFileSystemPath);

        public abstract Task<IFileSystemItem> CreateAsync(WindowsFileSystemItem item, IFileSystemItemMetadata metadata);

        /// <summary>
        /// Sends the local item's changes to the remote storage; false when it was not done.
        /// </summary>
        public virtual Task<bool> UpdateAsync(string userFileSystemPath)
        {
            return CreateAsync(userFileSystemPath);
        }

        public abstract Task UploadAsync(WindowsFileSystemItem item, Stream content, IOperationContext operationContext = null);

        public virtual Task<IFileSystemItem> GetItemByIDAsync(string userFileSystemPath, FileSystemItemType itemType, byte[] itemId)
        {
            return GetFileSystemItemAsync(userFileSystemPath, itemType, itemId);
        }

        public virtual Task<IFileSystemItem> GetItemByPathAsync(string userFileSystemPath)
        {
            return GetFileSystemItemAsync(userFileSystemPath, VirtualFile.Helper.FileHelper.GetItemType(userFileSystemPath));
        }

        public virtual Task CreateOrUpdateAsync(string userFileSystemPath)
        {
            return CreateAsync(userFileSystemPath);
        }

        /// <summary>
        /// Marks one operation as running until the returned scope is disposed.
        /// </summary>
        public virtual IDisposable BeginOperationScope()
        {
            return new FileLock(null, settings.UserFileSystemRootPath, logger);
        }

        /// <summary>
        /// Remote storage items this engine changed itself, and when: the remote storage's notices on them (and on
        /// what they hold) in the next seconds are its own echo.
        /// </summary>
        protected readonly ConcurrentDictionary<string, DateTime> ownChanges = new ConcurrentDictionary<string, DateTime>();

        /// <summary>
        /// The user file system's path of an item of the remote storage, null outside the root.
        /// </summary>
        protected string Local(string remoteStorageUri)
        {
            var relative = pathMapping.ReverseMapPath(remoteStorageUri);
            return relative == null ? null : settings.UserFileSystemRootPath.TrimEnd(Path.DirectorySeparatorChar) + relative.Replace('/', Path.DirectorySeparatorChar);
        }

        private bool IsOwnChange(string remoteStorageUri)
        {
            foreach (var change in ownChanges)
                if (remoteStorageUri != null && DateTime.UtcNow - change.Value < TimeSpan.FromSeconds(2) && (remoteStorageUri == change.Key
                    || remoteStorageUri.StartsWith(change.Key + "/") || remoteStorageUri.StartsWith(change.Key + Path.DirectorySeparatorChar)))
                    return true;
            return false;
        }

        protected async Task OnRemoteChange(Func<Task> change, string remoteStorageUri, string newRemoteStorageUri = null)
        {
            if (IsOwnChange(remoteStorageUri) || IsOwnChange(newRemoteStorageUri))
                return;
            try
            {
                await change();
            }
            catch (Exception ex)
            {
                LogError(ex.Message, remoteStorageUri, null, ex);
            }
        }

        protected async Task OnRemoteCreated(string remoteStorageUri)
        {
            var local = Local(remoteStorageUri);
            if (local == null || !Directory.Exists(Path.GetDirectoryName(local)))
                return;
            // The server state seen last (ETag), before reading the item records the new one.
            var known = VirtualFile.Windows.FullSync.ExternalDataManager.GetLocalFileStateIdentifier(pathMapping.ReverseMapPath(remoteStorageUri));
            var meta = await pathMapping.ReverseMapItemAsync(remoteStorageUri);
            if (FileHelper.Exists(local))
            {
                // A file's placeholder that holds no local change is made again from the changed item (not from the state it has).
                if (FileHelper.IsFolder(local) || ((PlaceholderItem.GetItem(local)?.GetState() ?? PlaceholderState.Unknown) & PlaceholderState.InSync) == 0
                    || meta.ETag != null && meta.ETag == known)
                    return;
                await ServerNotifications(local).DeleteAsync();
            }
            await ServerNotifications(Path.GetDirectoryName(local)).CreateAsync(new IFileSystemItemMetadata[] { meta.Fmtdata });
            LogMessage("Created from the remote storage", local);
        }

        protected async Task OnRemoteDeleted(string remoteStorageUri)
        {
            var local = Local(remoteStorageUri);
            if (local == null || !FileHelper.Exists(local))
                return;
            await ServerNotifications(local).DeleteAsync();
            LogMessage("Deleted in the remote storage", local);
        }

        protected async Task OnRemoteRenamed(string oldRemoteStorageUri, string remoteStorageUri)
        {
            var local = Local(oldRemoteStorageUri);
            var newLocal = Local(remoteStorageUri);
            if (local == null || newLocal == null || !FileHelper.Exists(local) || FileHelper.Exists(newLocal))
                return;
            await ServerNotifications(local).MoveToAsync(newLocal);
            LogMessage("Moved in the remote storage", local, newLocal);
        }
    }
}
