using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using VirtualFile.Interface.File;
using VirtualFile.Interface.OperationContext;
using VirtualFile.Windows.FileSystem;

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
    }
}
