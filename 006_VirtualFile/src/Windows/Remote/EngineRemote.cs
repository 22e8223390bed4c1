using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using VirtualFile.Helper;
using VirtualFile.Interface;
using VirtualFile.Interface.File;
using VirtualFile.Interface.OperationContext;
using VirtualFile.Windows.Engines;
using VirtualFile.Windows.FileSystem;
using VirtualFile.Windows.Local;
using VirtualFile.Windows.Placeholder;
using WebDav;
using WebSocketSharp;

namespace VirtualFile.Windows.Remote
{
    /// <summary>
    /// 远程 (WebDAV): the remote storage is the WebDAV folder at Settings.RemoteStorageRootPath.
    /// </summary>
    public partial class EngineRemote : Engine
    {
        private UserFileSystemMonitor fileWatcher;

        private WebSocket notifications;

        /// <summary>
        /// The client of the server; dav is its other name.
        /// </summary>
        public WebDavClient WebDav { get; }

        internal WebDavClient dav => WebDav;

        public EngineRemote(Settings settings, ILogger logger = null) : base(settings, logger)
        {
            WebDav = new WebDavClient(new Uri(settings.RemoteStorageRootPath.TrimEnd('/') + "/"));
            pathMapping = new MappingRemote(this);
        }

        public string UserFileSystemRootPath => settings.UserFileSystemRootPath;

        public string RemoteRootPath => settings.RemoteStorageRootPath;

        /// <summary>
        /// The lock state of the remote items, by remote path (Engine.ExternalDataManager(path) under another name).
        /// </summary>
        public new VirtualFile.Windows.FullSync.ExternalDataManager ExternalDataManager { get; } = new VirtualFile.Windows.FullSync.ExternalDataManager();

        /// <summary>
        /// Held while an item's lock state is written.
        /// </summary>
        public System.Threading.SemaphoreSlim LockWorkingCopyStateLock { get; } = new System.Threading.SemaphoreSlim(1, 1);

        /// <summary>
        /// The item (folder or file) of the user file system path, whose moves, deletes and locks go to the server.
        /// </summary>
        public VirtualFileSystemItemLock CreateFileSystemItemLock(string userFileSystemPath)
        {
            return Directory.Exists(userFileSystemPath) ? new VirtualFolderLock(userFileSystemPath, this, logger) : new VirtualFileLock(userFileSystemPath, this, logger);
        }

        /// <summary>
        /// The server address of an item of the user file system.
        /// </summary>
        public string UserFileSystemPathToRemoteStoragePath(string userFileSystemPath)
        {
            return pathMapping.MapPath(userFileSystemPath.Substring(UserFileSystemRootPath.TrimEnd(Path.DirectorySeparatorChar).Length));
        }

        public override void Start()
        {
            base.Start();
            fileWatcher = new UserFileSystemMonitor(settings.UserFileSystemRootPath, this, logger);
            StartRemoteMonitor();
        }

        public override void Stop()
        {
            fileWatcher?.Dispose();
            notifications?.Close();
            base.Stop();
        }

        public override IServerNotifications ServerNotifications(string userFileSystemPath)
        {
            return new ServerNotifications(userFileSystemPath);
        }

        public override IClientNotificationsWindows ClientNotifications(string userFileSystemPath, ILogger logger)
        {
            return new ClientNotificationsWindows(userFileSystemPath, this, logger);
        }

        private static void Check(WebDavResponse response, string what)
        {
            if (!response.IsSuccessful)
                throw new IOException($"{what}: {(int)response.StatusCode} {response.Description}");
        }

        public override async Task<IFileSystemItem> GetFileSystemItemAsync(string userFileSystemPath, FileSystemItemType itemType, byte[] itemId = null)
        {
            var meta = await pathMapping.ReverseMapItemAsync(UserFileSystemPathToRemoteStoragePath(userFileSystemPath));
            meta.FullPath = userFileSystemPath;
            return Item(meta);
        }

        /// <summary>
        /// The folder's children, from one PROPFIND of depth 1 (VirtualFolderLock); the ETag of each is the
        /// server state a write is based on.
        /// </summary>
        public override async Task<IList<IFileSystemItem>> ListAsync(IFileSystemItem folder)
        {
            var folderPath = pathMapping.ReverseMapPath(UserFileSystemPathToRemoteStoragePath(folder.FullPath));
            var list = new List<IFileSystemItem>();
            foreach (var meta in await new VirtualFolderLock(folder.FullPath, this, logger).EnumerateChildrenAsync("*"))
            {
                VirtualFile.Windows.FullSync.ExternalDataManager.SetLocalFileStateIdentifier(PathOperations.CombinePaths(folderPath, meta.Name), meta.ETag);
                list.Add(Item(meta));
            }
            return list;
        }

        public override IFileSystemItem Get(IFileSystemItem item, long offset = 0, long length = 0)
        {
            return new Engines.File(new Identity<string>(item.FullPath), item.Meta);
        }

        /// <summary>
        /// length bytes from offset: a GET with a range.
        /// </summary>
        public override Stream getFile(IFileSystemItem item, long offset, long length)
        {
            var response = WebDav.GetAsync(UserFileSystemPathToRemoteStoragePath(item.FullPath), offset, length).Result;
            Check(response, "GET " + item.FullPath);
            var buffer = new MemoryStream();
            response.Stream.CopyTo(buffer);
            buffer.Position = 0;
            return buffer;
        }

        public override bool NeedFetchData(long offset, long length)
        {
            return length > 0;
        }

        /// <summary>
        /// The in-process lock of the path, then the server's lock of the file (VirtualFileLock).
        /// </summary>
        public override async Task acquireLockAsync(IFileSystemItem item)
        {
            await FileLock.GetLock(item.FullPath).EnterAsync(null);
            await CreateFileSystemItemLock(item.FullPath).LockAsync(LockMode.Locked);
        }

        /// <summary>
        /// The server's lock is given back before the in-process one, so a waiting open takes both anew.
        /// </summary>
        public override async Task releaseLockAsync(IFileSystemItem item)
        {
            await CreateFileSystemItemLock(item.FullPath).UnlockAsync();
            await base.releaseLockAsync(item);
        }

        public override async Task MoveAsync(IFile oldFile, IFile newFile)
        {
            Check(await WebDav.MoveAsync(Own(UserFileSystemPathToRemoteStoragePath(oldFile.FullPath)), Own(UserFileSystemPathToRemoteStoragePath(newFile.FullPath))), "MOVE " + oldFile.FullPath);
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

        public override async Task DeleteAsync(string userFileSystemPath)
        {
            var response = await WebDav.DeleteAsync(Own(UserFileSystemPathToRemoteStoragePath(userFileSystemPath)));
            if (response.StatusCode != System.Net.HttpStatusCode.NotFound)
                Check(response, "DELETE " + userFileSystemPath);
        }

        /// <summary>
        /// Sends a local file or folder to the server through its folder (VirtualFolderLock: PUT or MKCOL, then its
        /// times and attributes). A placeholder in sync, or partial (no local data), has nothing to send. Done when
        /// the item is on the server in a new state (a refused PUT leaves its ETag).
        /// </summary>
        public override async Task<bool> CreateAsync(string userFileSystemPath)
        {
            if (await FilterAsync(OperationType.Create, userFileSystemPath) || !FileHelper.Exists(userFileSystemPath))
                return false;
            if (((PlaceholderItem.GetItem(userFileSystemPath)?.GetState() ?? PlaceholderState.Invalid) & (PlaceholderState.Partial | PlaceholderState.InSync)) != 0)
                return true;
            var remote = UserFileSystemPathToRemoteStoragePath(userFileSystemPath);
            var before = await WebDav.PropfindAsync(remote);
            // A folder on the server, or a file not changed since the server's was written (to the second, as the
            // server keeps it), has nothing to send.
            if (before.IsSuccessful && (FileHelper.IsFolder(userFileSystemPath)
                || System.IO.File.GetLastWriteTimeUtc(userFileSystemPath) < before[0].LastModifiedDate.AddSeconds(1)))
                return true;
            // A placeholder whose item is gone from the server was deleted or moved there: it is not sent again.
            if (!before.IsSuccessful && PlaceholderItem.IsPlaceholder(userFileSystemPath))
                return false;
            Own(remote);
            var folder = new VirtualFolderLock(Path.GetDirectoryName(userFileSystemPath), this, logger);
            var meta = await FileSystemItemLocalMetadata.CreateChangedItemAsync(userFileSystemPath);
            if (meta == null)
                return false;
            if (FileHelper.IsFolder(userFileSystemPath))
                await folder.CreateFolderAsync((IFolderMetadata)meta);
            else
                for (var attempt = 1; ; attempt++)
                {
                    try
                    {
                        using (var content = new FileStream(userFileSystemPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                            await folder.CreateFileAsync((IFileMetadata)meta, content);
                        break;
                    }
                    catch (IOException ex) when (attempt < 20)
                    {
                        logger.LogMessage(ex.Message, userFileSystemPath);
                        await Task.Delay(100);
                    }
                }
            var after = await WebDav.PropfindAsync(remote);
            if (!after.IsSuccessful)
                return false;
            VirtualFile.Windows.FullSync.ExternalDataManager.SetLocalFileStateIdentifier(pathMapping.ReverseMapPath(remote), after[0].ETag);
            return !before.IsSuccessful || after[0].ETag != before[0].ETag;
        }

        public override async Task<IFileSystemItem> CreateAsync(WindowsFileSystemItem item, IFileSystemItemMetadata metadata)
        {
            await CreateAsync(item.Path);
            return await GetFileSystemItemAsync(item.Path, FileHelper.GetItemType(item.Path));
        }

        public override async Task UploadAsync(WindowsFileSystemItem item, Stream content, IOperationContext operationContext = null)
        {
            Check(await WebDav.PutAsync(Own(UserFileSystemPathToRemoteStoragePath(item.Path)), content), "PUT " + item.Path);
        }

        /// <summary>
        /// Marks a server address this engine is about to change (its notices are the engine's own echo).
        /// </summary>
        private string Own(string remoteStorageUri)
        {
            ownChanges[new Uri(remoteStorageUri).AbsoluteUri] = DateTime.UtcNow;
            return remoteStorageUri;
        }

        /// <summary>
        /// The server's change notices (WebSocketMessage, on its web socket /.notify): items created, updated, deleted
        /// or moved there by others become placeholders (again), go or move in the user file system; the changes
        /// this engine made itself are left out. One notice at a time, in the order they came.
        /// </summary>
        private void StartRemoteMonitor()
        {
            notifications = new WebSocket("ws" + new Uri(new Uri(RemoteRootPath), "/.notify").AbsoluteUri.Substring(4));
            notifications.OnMessage += (s, e) => OnNotification(JsonConvert.DeserializeObject<WebSocketMessage>(e.Data)).Wait();
            notifications.Connect();
        }

        private Task OnNotification(WebSocketMessage message)
        {
            var item = new Uri(new Uri(RemoteRootPath), message.ItemPath).AbsoluteUri;
            switch (message.EventType)
            {
                case "created":
                case "updated":
                    return OnRemoteChange(() => OnRemoteCreated(item), item);
                case "deleted":
                    return OnRemoteChange(() => OnRemoteDeleted(item), item);
                case "moved":
                    var target = new Uri(new Uri(RemoteRootPath), message.TargetPath).AbsoluteUri;
                    return OnRemoteChange(() => OnRemoteRenamed(item, target), item, target);
                default:
                    return Task.CompletedTask;
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            WebDav.Dispose();
        }
    }
}
