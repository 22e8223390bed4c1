/*
 * Handles client-side notifications for one local item (create, update, move, lock, unlock and
 * lock-mode queries) by calling the engine inside a per-path FileLock. The item is looked up by ID
 * when a type and ID were given at construction, otherwise by its local path, and the result is
 * cached for later calls. Create and update lock the local path, hold the file open for shared
 * reading, and retry engine calls that throw FileNotFoundException; once retries run out, the item
 * is deleted through the engine. Lock, unlock and move use the lock keyed by the engine item's
 * full name.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using VirtualFile.Exceptions;
using VirtualFile.Interface;
using VirtualFile.Interface.File;
using VirtualFile.Interface.OperationContext;
using VirtualFile.Windows.Engines;
using VirtualFile.Windows.FileSystem;
using VirtualFile.Windows.FullSync;
using VirtualFile.Windows.Remote;

namespace VirtualFile.Windows.Remote
{
    partial class ClientNotificationsWindows : IClientNotificationsWindows, ILock
    {
        private readonly string userFileSystemPath;

        /// <summary>
        /// Set only by the ID-based constructor; together with itemID it makes GetFileSystemItem
        /// look the item up by ID instead of by path.
        /// </summary>
        private FileSystemItemType? type;
        private byte[] itemID;
        /// <summary>
        /// Cache for GetFileSystemItem; while a lookup returns null it stays null, so the next call
        /// looks up again.
        /// </summary>
        private IFileSystemItem fileitem;

        private readonly Engine engine;
        private readonly ILogger logger;

        internal ClientNotificationsWindows(string userFileSystemPath, Engine engine, ILogger logger)
        {
            this.userFileSystemPath = userFileSystemPath;
            this.engine = engine;
            this.logger = logger;
        }

        internal ClientNotificationsWindows(string path, FileSystemItemType type, byte[] itemID, Engine engine, ILogger logger)
            : this(path, engine, logger)
        {
            this.type = type;
            this.itemID = itemID;
        }

        /// <summary>
        /// Returns the cached item, or resolves it through the engine and caches it; callers later
        /// in this class read the fileitem field directly, so they depend on this having run first.
        /// </summary>
        internal async Task<IFileSystemItem> GetFileSystemItem()
        {
            if (this.fileitem != null) return this.fileitem;

            // The ID lookup is chosen only when both type and itemID are present; otherwise the
            // path given at construction is resolved.
            if (this.type.HasValue && this.itemID != null)
            {
                this.fileitem = await this.engine.GetItemByIDAsync(this.userFileSystemPath, this.type.Value, this.itemID);
            }
            else
            {
                this.fileitem = await this.engine.GetItemByPathAsync(this.userFileSystemPath);
            }

            return this.fileitem;
        }

        public async Task CreateAsync()
        {
            // The lock here is taken on the local path itself, so no engine lookup is needed
            // before creating.
            var fileLock = FileLock.GetLock(this.userFileSystemPath);
            var isLock = await fileLock.EnterAsync(null);
            if (isLock == false)
                throw new ClientLockFailedException("Cant lock(Or lock target not exists)", null);
            try
            {
                await CreateRemoteFile();
            }
            finally
            {
                fileLock.ReleaseFileLock();
            }
        }

        /// <summary>
        /// Builds the engine item for the local file, creates it on the engine with metadata read
        /// from disk, and then uploads the content.
        /// </summary>
        private async Task CreateRemoteFile()
        {
            int retryCount = 0;
            var fileInfo = new FileInfo(userFileSystemPath);
            WindowsFileSystemItem winfileitem = null;
            // A missing local file aborts before any engine call; UploadFile instead returns
            // quietly in the same case.
            if (!fileInfo.Exists) throw new InvalidOperationException("File not exists");

            retryCount = 0;
            // At most four attempts: the fourth FileNotFoundException raises retryCount to 4,
            // which passes the limit of 3 and leaves the loop.
            while (true)
            {
                try
                {
                    winfileitem = new WindowsFileSystemItem(this.engine, fileInfo.FullName);
                    break;
                }
                catch (FileNotFoundException)
                {
                    retryCount++;
                    if (retryCount > 3) break;
                }
            }
            // FileShare.Read lets others read but not write while this stream is open, so the file
            // content stays fixed through creation and upload.
            using (FileStream fs = new FileStream(fileInfo.FullName,
                        FileMode.Open,
                        FileAccess.Read,
                        FileShare.Read))
            {
                // retryCount is not reset here, so this loop continues the count left by the
                // construction loop above.
                while (true)
                {
                    try
                    {
                        // Metadata is read again on each attempt, so a retry sees current
                        // attributes and timestamps.
                        var metadata = GetFileSystemItemMetadata(fileInfo);
                        fileitem = await this.engine.CreateAsync(winfileitem, metadata);
                        break;
                    }
                    catch (FileNotFoundException)
                    {
                        retryCount++;
                        if (retryCount > 3)
                        {
                            // When creation keeps failing, the item resolved for this path is
                            // deleted through the engine and the upload is skipped.
                            var winfolderitem = await this.GetFileSystemItem();
                            await this.engine.DeleteAsync(winfolderitem);
                            return;
                        }
                    }
                }
                // UploadFile opens a second read-only stream on the same file, which the
                // FileShare.Read of the stream above permits.
                await this.UploadFile();
            }
        }

        /// <summary>
        /// The operation context is passed to both the lock entry and the upload.
        /// </summary>
        public async Task UpdateAsync(IOperationContext operationContext = null)
        {
            var fileLock = FileLock.GetLock(this.userFileSystemPath);
            var isLock = await fileLock.EnterAsync(operationContext);
            if (isLock == false)
                throw new ClientLockFailedException("Cant lock(Or lock target not exists)", null);
            try
            {
                await this.UploadFile(operationContext);
            }
            finally
            {
                fileLock.ReleaseFileLock();
            }
        }

        /// <summary>
        /// Uploads the local file's content through the engine, retrying on FileNotFoundException
        /// in the same way as CreateRemoteFile.
        /// </summary>
        private async Task UploadFile(IOperationContext context = null)
        {
            int retryCount = 0;
            var fileInfo = new FileInfo(userFileSystemPath);
            WindowsFileSystemItem winfileitem = null;
            if (!fileInfo.Exists) return;
            retryCount = 0;
            while (true)
            {
                try
                {
                    winfileitem = new WindowsFileSystemItem(this.engine, fileInfo.FullName);
                    break;
                }
                catch (FileNotFoundException)
                {
                    retryCount++;
                    if (retryCount > 3) break;
                }
            }
            using (FileStream fs = new FileStream(fileInfo.FullName,
                FileMode.Open,
                FileAccess.Read,
                FileShare.Read))
            {
                while (true)
                {
                    try
                    {
                        // The engine reads the file content from fs, which stays open until the
                        // using block ends.
                        await this.engine.UploadAsync(winfileitem, fs, context);
                        break;
                    }
                    catch (FileNotFoundException)
                    {
                        retryCount++;
                        if (retryCount > 3)
                        {
                            var folderitem = await this.GetFileSystemItem();
                            // Deletion is skipped when no engine item is found for this path or
                            // ID.
                            if (folderitem != null) await this.engine.DeleteAsync(folderitem);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the ReadOnly attribute on the disk file and returns metadata that reflects the
        /// cleared attributes together with the original timestamps.
        /// </summary>
        private static IFileSystemItemMetadata GetFileSystemItemMetadata(FileSystemInfo fileInfo)
        {
            DateTime creationTimeUtc = fileInfo.CreationTimeUtc;
            DateTime lastAccessTimeUtc = fileInfo.LastAccessTimeUtc;
            DateTime lastWriteTimeUtc = fileInfo.LastWriteTimeUtc;
            FileAttributes fileAttributes = fileInfo.Attributes;
            // Example: with ReadOnly|Archive set, ReadOnly is cleared on disk and the metadata
            // reports only Archive.
            if ((fileAttributes & FileAttributes.ReadOnly) != 0)
            {
                fileAttributes &= ~FileAttributes.ReadOnly;
                fileInfo.Attributes = fileAttributes;
                // The timestamps captured before the attribute change are written back, so the
                // file keeps the times it had before.
                fileInfo.LastWriteTimeUtc = lastWriteTimeUtc;
                fileInfo.LastAccessTimeUtc = lastAccessTimeUtc;
                fileInfo.CreationTimeUtc = creationTimeUtc;
            }
            return new FileSystemItemMetadata
            {
                FileAttributes = fileAttributes,
                CreationTime = creationTimeUtc,
                LastAccessTime = lastAccessTimeUtc,
                LastWriteTime = lastWriteTimeUtc
            };
        }

        /// <summary>
        /// Moves the engine item with the given ID to the location named by tagPath, holding that
        /// item's lock during the move.
        /// </summary>
        internal async Task MoveToAsync(FileSystemItemType fileItemType, byte[] itemid, string tagPath, byte[] tagParentItemId)
        {
            int retryCount = 0;
            var tagFolder = new DirectoryInfo(tagPath);
            IFileSystemItem fsItem = null;
            WindowsFileSystemItem winFItem = null;
            while (true)
            {
                try
                {
                    winFItem = new WindowsFileSystemItem(this.engine, tagFolder.FullName);
                    break;
                }
                catch (FileNotFoundException)
                {
                    retryCount++;
                    if (retryCount > 3) break;
                }
            }
            // The item to move is looked up by the given type and ID, not by the type and ID
            // fields of this instance.
            fsItem = await this.engine.GetItemByIDAsync(this.userFileSystemPath, fileItemType, itemid);
            // The lock key is the item's full name, the same key that LockAsync and UnlockAsync
            // use.
            var fileLock = FileLock.GetLock(fsItem.Fullname);
            var isLock = await fileLock.EnterAsync(null);
            if (isLock == false)
                throw new ClientLockFailedException("Cant lock(Or lock target not exists)", null);
            try
            {
                // The new name is the last segment of tagPath; for example, a tagPath ending in
                // "docs\new.txt" passes "new.txt", placed under the parent of the item built for
                // that path.
                await this.engine.MoveAsync(fsItem, winFItem.Parent, tagFolder.Name);
            }
            finally
            {
                fileLock.ReleaseFileLock();
            }
        }

        /// <summary>
        /// Polls every 250 ms until the lock is entered; the item lookup is repeated on each pass
        /// only while it is still uncached.
        /// </summary>
        public async Task LockAsync(LockMode lockMode = LockMode.Manual, IOperationContext operationContext = null)
        {
            while (true)
            {
                var fileitem = await this.GetFileSystemItem();
                var fileLock = FileLock.GetLock(fileitem.Fullname);
                var fileCheck = await fileLock.EnterAsync(operationContext);
                if (fileCheck == true) break;
                await Task.Delay(250);
            }
        }

        internal async Task LockAsync(bool checkFile, IOperationContext context = null)
        {
            var fileitem = await this.GetFileSystemItem();
            // An item that was not found is locked by its local path, so the check below can
            // report it.
            var fileLock = FileLock.GetLock(fileitem?.Fullname ?? this.userFileSystemPath);
            fileLock.IsOpening = true;
            var isLock = await fileLock.EnterAsync(context);
            // A file given by ID whose lookup found nothing counts as a failure when checkFile is
            // true. A lock that was taken is released before throwing, so it is not left held; one
            // that was not taken belongs to its holder and is left alone.
            if (isLock == false 
                || (checkFile == true && this.type == FileSystemItemType.File && this.itemID != null && this.fileitem == null))
            {
                if (isLock) fileLock.ReleaseFileLock();
                throw new ClientLockFailedException("Cant lock(Or lock target not exists)", null);
            }
            //Fetch information for in-active files.
            await this.GetFileSystemItem();
        }

        /// <summary>
        /// Releases the lock keyed by the item's full name; the admin-log branch also records the
        /// transition, and the other branch only releases.
        /// </summary>
        public async Task UnlockAsync(bool unlockWriteBlockedFile = true, IOperationContext operationContext = null)
        {
            FileLock fileLock;

            if (this.logger.IsAdminLogEnabled)
            {
                //0 File is active.
                //1 When file is inactive.
                //2 CheckIn
                int beforeLogStep = 0;
                var fileitem = await this.GetFileSystemItem();
                string beforeLockFilePath = fileitem.Fullname;
                // A write-blocked lock is left held, and nothing is logged, unless
                // unlockWriteBlockedFile is true.
                {
                    fileLock = FileLock.GetLock(fileitem.Fullname);
                    if (unlockWriteBlockedFile == false && fileLock.IsWriteBlock == true) return;
                    // An active lock selects the "Checkin" entry and an inactive one the InActive
                    // entry; 0 is only the starting value.
                    beforeLogStep = 2;
                    if (fileLock.IsActive == false)
                        beforeLogStep = 1;
                    string tempPath = this.userFileSystemPath;
                    fileitem = await this.GetFileSystemItem();
                    // The lock is released before logging, so the logged LockOwnerCount is the
                    // count after release.
                    fileLock.ReleaseFileLock();
                    if (logger.IsAdminLogEnabled)
                    {
                        switch (beforeLogStep)
                        {
                            case 0:
                                this.logger.LogFormat("<Lock-{2}> : {0}(Active)->{1}",
                                    LogEntryType.UserAdminInfo,
                                    beforeLockFilePath,
                                    tempPath,
                                    fileLock.LockOwnerCount);
                                break;
                            case 1:
                                this.logger.LogFormat("<Lock-{2}> : {0}(InActive)->{1}",
                                    LogEntryType.UserAdminInfo,
                                    beforeLockFilePath,
                                    tempPath,
                                    fileLock.LockOwnerCount);
                                break;
                            case 2:
                                this.logger.LogFormat("Checkin : {0}",
                                  LogEntryType.UserAdminInfo,
                                  beforeLockFilePath);
                                break;
                        }
                    }
                    return;
                }
            }
            else
            {
                var fileitem = await this.GetFileSystemItem();
                fileLock = FileLock.GetLock(fileitem.Fullname);
                if (unlockWriteBlockedFile == false && fileLock.IsWriteBlock == true) return;
                fileLock.ReleaseFileLock();
            }
        }

        /// <summary>
        /// Folders always report Manual; files report their own LockModifier.
        /// </summary>
        public async Task<LockMode> GetLockModeAsync(IOperationContext operationContext = null)
        {
            var winvsitem = await this.GetFileSystemItem();
            var winfolderitem = winvsitem as IFolder;
            if (winfolderitem != null)
                return LockMode.Manual;
            var winfileitem = winvsitem as IFile;
            return winfileitem.LockModifier;
        }
    }
}
