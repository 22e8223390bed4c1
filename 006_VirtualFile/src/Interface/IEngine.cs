using System.Threading.Tasks;
using VirtualFile.Interface.File;
using VirtualFile.Interface.OperationContext;

namespace VirtualFile.Interface
{
    /// <summary>
    /// A file system engine: serves one sync root from a remote storage.
    /// </summary>
    public interface IEngine
    {
        EngineState State { get; }

        void Start();

        void Stop();

        /// <summary>
        /// itemId is optional and defaults to null.
        /// </summary>
        Task<IFileSystemItem> GetFileSystemItemAsync(string userFileSystemPath, FileSystemItemType itemType, byte[] itemId = null);

        /// <summary>
        /// The new path and the operation context are optional.
        /// </summary>
        Task<bool> FilterAsync(OperationType operationType, string userFileSystemPath, string userFileSystemNewPath = null, IOperationContext operationContext = null);

        IServerNotifications ServerNotifications(string userFileSystemPath);

        IClientNotificationsWindows ClientNotifications(string userFileSystemPath, ILogger logger);
    }
}
