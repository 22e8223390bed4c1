using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using VirtualFile.Helper;
using VirtualFile.Interface;
using VirtualFile.Interface.File;
using VirtualFile.Interface.OperationContext;
using VirtualFile.Windows.Engines;
using VirtualFile.Windows.FileSystem;
using VirtualFile.Windows.Local;
using VirtualFile.Windows.Placeholder;
using WebDav;

namespace VirtualFile.Windows.Remote
{
    /// <summary>
    /// 远程 (WebDAV): the remote storage is the WebDAV folder at Settings.RemoteStorageRootPath.
    /// </summary>
    public partial class EngineRemote : Engine
    {
        private UserFileSystemMonitor fileWatcher;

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
        /// The item (file) of the user file system path, whose moves, deletes and locks go to the server.
        /// </summary>
        public VirtualFileSystemItemLock CreateFileSystemItemLock(string userFileSystemPath)
        {
            return new VirtualFileLock(userFileSystemPath, this, logger);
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
        }

        public override void Stop()
        {
            fileWatcher?.Dispose();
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
        /// The folder's children, from one PROPFIND of depth 1 (the folder itself left out).
        /// </summary>
        public override async Task<IList<IFileSystemItem>> ListAsync(IFileSystemItem folder)
        {
            var uri = new Uri(UserFileSystemPathToRemoteStoragePath(folder.FullPath).TrimEnd('/') + "/");
            var response = await WebDav.PropfindAsync(uri.AbsoluteUri, 1);
            Check(response, "PROPFIND " + uri);
            var list = new List<IFileSystemItem>();
            foreach (var resource in response.Resources.Where(r => new Uri(uri, r.Uri).AbsolutePath.TrimEnd('/') != uri.AbsolutePath.TrimEnd('/')))
                list.Add(Item(await pathMapping.ReverseMapItemAsync(new Uri(uri, resource.Uri).AbsoluteUri)));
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

        public override Task acquireLockAsync(IFileSystemItem item)
        {
            return FileLock.GetLock(item.FullPath).EnterAsync(null);
        }

        public override async Task MoveAsync(IFile oldFile, IFile newFile)
        {
            Check(await WebDav.MoveAsync(UserFileSystemPathToRemoteStoragePath(oldFile.FullPath), UserFileSystemPathToRemoteStoragePath(newFile.FullPath)), "MOVE " + oldFile.FullPath);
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
            var response = await WebDav.DeleteAsync(UserFileSystemPathToRemoteStoragePath(userFileSystemPath));
            if (response.StatusCode != System.Net.HttpStatusCode.NotFound)
                Check(response, "DELETE " + userFileSystemPath);
        }

        /// <summary>
        /// Sends a local file (PUT) or folder (MKCOL) to the server. A placeholder in sync, or partial (no
        /// local data), has nothing to send.
        /// </summary>
        public override async Task<bool> CreateAsync(string userFileSystemPath)
        {
            if (await FilterAsync(OperationType.Create, userFileSystemPath) || !FileHelper.Exists(userFileSystemPath))
                return false;
            if (((PlaceholderItem.GetItem(userFileSystemPath)?.GetState() ?? PlaceholderState.Invalid) & (PlaceholderState.Partial | PlaceholderState.InSync)) != 0)
                return true;
            var remote = UserFileSystemPathToRemoteStoragePath(userFileSystemPath);
            if (FileHelper.IsFolder(userFileSystemPath))
                return (await WebDav.MkcolAsync(remote)).IsSuccessful;
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    using (var content = new FileStream(userFileSystemPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                        return (await WebDav.PutAsync(remote, content)).IsSuccessful;
                }
                catch (IOException ex) when (attempt < 20)
                {
                    logger.LogMessage(ex.Message, userFileSystemPath);
                    await Task.Delay(100);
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
            Check(await WebDav.PutAsync(UserFileSystemPathToRemoteStoragePath(item.Path), content), "PUT " + item.Path);
        }

        public override void Dispose()
        {
            base.Dispose();
            WebDav.Dispose();
        }
    }
}
