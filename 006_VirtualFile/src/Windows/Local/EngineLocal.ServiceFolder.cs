using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using VirtualFile.Helper;
using VirtualFile.Interface.File;
using VirtualFile.Interface.OperationContext;
using VirtualFile.Windows.Engines;
using VirtualFile.Windows.FileSystem;
using VirtualFile.Windows.Placeholder;

namespace VirtualFile.Windows.Local
{
    /// <summary>
    /// The remote operations over the service folder (MappingLocal), and the watcher that brings the
    /// folder's own changes to the user file system.
    /// </summary>
    public partial class EngineLocal
    {
        private FileSystemWatcherQueued remoteWatcher;

        /// <summary>
        /// The service folder's path of an item of the user file system; own marks a change this engine
        /// is about to make there.
        /// </summary>
        private string Remote(string userFileSystemPath, bool own = false)
        {
            var remote = pathMapping.MapPath(userFileSystemPath.Substring(settings.UserFileSystemRootPath.TrimEnd(Path.DirectorySeparatorChar).Length));
            if (own)
                ownChanges[remote] = DateTime.UtcNow;
            return remote;
        }

        public override async Task<IFileSystemItem> GetFileSystemItemAsync(string userFileSystemPath, FileSystemItemType itemType, byte[] itemId = null)
        {
            var meta = await pathMapping.ReverseMapItemAsync(Remote(userFileSystemPath));
            meta.FullPath = userFileSystemPath;
            return Item(meta);
        }

        public override async Task<IList<IFileSystemItem>> ListAsync(IFileSystemItem folder)
        {
            var list = new List<IFileSystemItem>();
            foreach (var entry in Directory.EnumerateFileSystemEntries(Remote(folder.FullPath)))
                list.Add(Item(await pathMapping.ReverseMapItemAsync(entry)));
            return list;
        }

        public override IFileSystemItem Get(IFileSystemItem item, long offset = 0, long length = 0)
        {
            return new Engines.File(new Identity<string>(item.FullPath), item.Meta);
        }

        public override Stream getFile(IFileSystemItem item, long offset, long length)
        {
            using (var stream = new FileStream(Remote(item.FullPath), FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                var buffer = new byte[Math.Max(0, Math.Min(length, stream.Length - offset))];
                stream.Seek(offset, SeekOrigin.Begin);
                for (int read, done = 0; done < buffer.Length; done += read)
                    if ((read = stream.Read(buffer, done, buffer.Length - done)) == 0) break;
                return new MemoryStream(buffer);
            }
        }

        public override bool NeedFetchData(long offset, long length)
        {
            return length > 0;
        }

        public override Task acquireLockAsync(IFileSystemItem item)
        {
            return FileLock.GetLock(item.FullPath).EnterAsync(null);
        }

        public override Task MoveAsync(IFile oldFile, IFile newFile)
        {
            var source = Remote(oldFile.FullPath, true);
            if (Directory.Exists(source))
                Directory.Move(source, Remote(newFile.FullPath, true));
            else
                System.IO.File.Move(source, Remote(newFile.FullPath, true));
            return Task.CompletedTask;
        }

        public override Task MoveAsync(IFileSystemItem item, WindowsFileSystemItem targetParent, string targetName)
        {
            return MoveAsync(new Engines.File(new Identity<string>(item.FullPath), item.Meta),
                new Engines.File(new Identity<string>(Path.Combine(targetParent.Path, targetName)), item.Meta));
        }

        public override Task DeleteAsync(IFileSystemItem item)
        {
            return DeleteAsync(item.FullPath);
        }

        public override Task DeleteAsync(string userFileSystemPath)
        {
            FileHelper.Delete(Remote(userFileSystemPath, true));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Copies a local file (or makes a local folder) in the service folder. A placeholder in sync, or
        /// partial (no local data), and a file not newer than the remote one have nothing to send.
        /// </summary>
        public override async Task<bool> CreateAsync(string userFileSystemPath)
        {
            if (await FilterAsync(OperationType.Create, userFileSystemPath) || !FileHelper.Exists(userFileSystemPath))
                return false;
            if (((PlaceholderItem.GetItem(userFileSystemPath)?.GetState() ?? PlaceholderState.Invalid) & (PlaceholderState.Partial | PlaceholderState.InSync)) != 0)
                return true;
            // A file still being written can't be read yet: it is tried again for a while.
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    if (FileHelper.IsFolder(userFileSystemPath))
                        Directory.CreateDirectory(Remote(userFileSystemPath, true));
                    else if (System.IO.File.Exists(Remote(userFileSystemPath)) && System.IO.File.GetLastWriteTimeUtc(userFileSystemPath) <= System.IO.File.GetLastWriteTimeUtc(Remote(userFileSystemPath)))
                        return true;
                    else
                        System.IO.File.Copy(userFileSystemPath, Remote(userFileSystemPath, true), true);
                    return true;
                }
                catch (IOException ex) when (attempt < 20)
                {
                    logger.LogMessage(ex.Message, userFileSystemPath);
                    await Task.Delay(100);
                }
                catch (IOException ex)
                {
                    LogError(ex.Message, userFileSystemPath, null, ex);
                    return false;
                }
            }
        }

        public override async Task<IFileSystemItem> CreateAsync(WindowsFileSystemItem item, IFileSystemItemMetadata metadata)
        {
            await CreateAsync(item.Path);
            return await GetFileSystemItemAsync(item.Path, FileHelper.GetItemType(item.Path));
        }

        public override async Task UploadAsync(WindowsFileSystemItem item, Stream content, IOperationContext operationContext = null)
        {
            using (var remote = System.IO.File.Create(Remote(item.Path, true)))
                await content.CopyToAsync(remote);
        }

        /// <summary>
        /// Items added, changed, deleted or moved in the service folder by others become placeholders (again),
        /// go or move in the user file system; the changes this engine made itself are left out.
        /// </summary>
        private void StartRemoteMonitor()
        {
            remoteWatcher = new FileSystemWatcherQueued(settings.RemoteStorageRootPath, "*.*") { IncludeSubdirectories = true };
            // One change at a time, in the order they came; an item gone again since (moved or deleted) is left to its own notice.
            remoteWatcher.Created += (s, e) => OnRemoteChange(() => FileHelper.Exists(e.FullPath) ? OnRemoteCreated(e.FullPath) : Task.CompletedTask, e.FullPath).Wait();
            remoteWatcher.Changed += (s, e) => OnRemoteChange(() => FileHelper.Exists(e.FullPath) ? OnRemoteCreated(e.FullPath) : Task.CompletedTask, e.FullPath).Wait();
            remoteWatcher.Deleted += (s, e) => OnRemoteChange(() => OnRemoteDeleted(e.FullPath), e.FullPath).Wait();
            remoteWatcher.Renamed += (s, e) => OnRemoteChange(() => OnRemoteRenamed(e.OldFullPath, e.FullPath), e.OldFullPath, e.FullPath).Wait();
            remoteWatcher.Start();
        }
    }
}
