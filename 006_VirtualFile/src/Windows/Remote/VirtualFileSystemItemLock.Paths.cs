using System.Threading.Tasks;
using VirtualFile.Interface;
using VirtualFile.Interface.File;

namespace VirtualFile.Windows.Remote
{
    public abstract partial class VirtualFileSystemItemLock
    {
        public string FullPath => UserFileSystemPath;

        public string Fullname => UserFileSystemPath;

        /// <summary>
        /// The item's metadata on the server (a PROPFIND).
        /// </summary>
        public IFileSystemItemMetadata Meta => Engine.pathMapping.ReverseMapItemAsync(RemoteStoragePath).Result;

        public byte[] FileSystemItemId => ((FileSystemItemMetadataExt)Meta).ItemId;

        /// <summary>
        /// The item's path under the remote root ("/a/b.txt", "" for the root) and its server address.
        /// </summary>
        protected string Path => Engine.pathMapping.ReverseMapPath(RemoteStoragePath);

        protected string RemotePath => RemoteStoragePath;

        /// <summary>
        /// The scope whose server the item's clients talk to (DavClientHelper): the engine.
        /// </summary>
        protected EngineRemote ClientScope => Engine;

        protected ILogger Trace => Logger;

        protected RemoteConnectionSettings ConnectionSettings => new RemoteConnectionSettings(Engine.RemoteRootPath);

        protected Task<RemoteConnectionSettings> ConnectionSettingsAsync() => Task.FromResult(ConnectionSettings);
    }
}
