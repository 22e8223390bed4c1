using System.IO;
using System.Threading.Tasks;
using VirtualFile.Interface;
using VirtualFile.Interface.OperationContext;
using VirtualFile.Windows.FullSync;
using VirtualFile.Windows.Placeholder;
using WebDav;

namespace VirtualFile.Windows.Remote
{
    /// <summary>
    /// A file of the WebDAV remote.
    /// </summary>
    public partial class VirtualFileLock
    {
        private const int BufferSize = 81920;

        public VirtualFileLock(string userFileSystemPath, EngineRemote engine, ILogger logger) : base(userFileSystemPath, engine, logger)
        {
        }

        /// <summary>
        /// The file's path under the remote root ("/a/b.txt").
        /// </summary>
        private string ItemPath => Engine.pathMapping.ReverseMapPath(RemoteStoragePath);

        private EngineRemote Config => Engine;

        private WebDavClient WebDavClient => Engine.WebDav;

        private Task<ReaderWriterRecursiveLock> GetLock(string itemPath) => ReaderWriterRecursiveLock.EnterAsync(itemPath);

        /// <summary>
        /// PUT of the content over the server state last seen (If-Match), with the item's server lock; the
        /// new state is kept. A server that holds another state refuses it (412).
        /// </summary>
        private async Task PutFileRemoteAsync(Stream content, ReaderWriterRecursiveLock fileLock, IOperationContext operationContext)
        {
            try
            {
                var lockInfo = Engine.ExternalDataManager.Get<LockManager>(RemoteStoragePath)?.ServerLockInfo;
                // If-Match compares strongly: a weak ETag (a file changed in the last second) can't be matched.
                var etag = ExternalDataManager.GetLocalFileStateIdentifier(ItemPath);
                var response = await WebDavClient.PutAsync(RemoteStoragePath, content, etag != null && etag.StartsWith("W/") ? null : etag, lockInfo?.LockToken);
                if (!response.IsSuccessful)
                    throw new IOException($"PutFile[{(int)response.StatusCode}] {RemoteStoragePath}");
                ExternalDataManager.SetLocalFileStateIdentifier(ItemPath, (await WebDavClient.PropfindAsync(RemoteStoragePath))[0].ETag);
            }
            finally
            {
                fileLock.Exit();
            }
        }

        public bool IsSynced()
        {
            return ((PlaceholderItem.GetItem(UserFileSystemPath)?.GetState() ?? PlaceholderState.Invalid) & PlaceholderState.InSync) != 0;
        }

        public LockMode LockModifier => GetLockModeAsync().Result;
    }
}
