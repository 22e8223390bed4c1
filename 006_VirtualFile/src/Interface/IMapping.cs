using System.Threading.Tasks;
using VirtualFile.Windows;

namespace VirtualFile.Interface
{
    /// <summary>
    /// Maps paths of the user file system to the remote storage and back.
    /// </summary>
    public interface IMapping
    {
        string localRoot { get; }

        string serviceRoot { get; }

        string MapPath(string userFileSystemPath);

        string ReverseMapPath(string remoteStorageUri);

        Task<FileSystemItemMetadataExt> ReverseMapItemAsync(string remoteStorageUri);

        FileSystemItemMetadataExt GetUserFileSystemItemMetadata(object remoteStorageItem);

        Task<bool> IsModifiedAsync(string userFileSystemPath, FileSystemItemMetadataExt remoteStorageItemMetadata, ILogger logger);
    }
}
