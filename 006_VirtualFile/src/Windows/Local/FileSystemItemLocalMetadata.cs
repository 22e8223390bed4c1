using System.IO;
using System.Threading.Tasks;
using VirtualFile.Interface.File;

namespace VirtualFile.Windows.Local
{
    /// <summary>
    /// Metadata of an item of the user file system, read from disk.
    /// </summary>
    internal static class FileSystemItemLocalMetadata
    {
        /// <summary>
        /// The metadata of the item at the path; null when nothing is there any more.
        /// </summary>
        internal static Task<IFileSystemItemMetadata> CreateChangedItemAsync(string userFileSystemPath)
        {
            return Task.Run(() =>
            {
                FileSystemInfo info = VirtualFile.Helper.FileHelper.GetFileSystemItem(userFileSystemPath);
                if (info == null)
                    return null;
                return (IFileSystemItemMetadata)new FileSystem.FileMetadataExt
                {
                    Name = info.Name,
                    FullPath = info.FullName,
                    Attributes = info.Attributes,
                    CreationTime = info.CreationTimeUtc,
                    LastAccessTime = info.LastAccessTimeUtc,
                    LastWriteTime = info.LastWriteTimeUtc,
                    ChangeTime = info.LastWriteTimeUtc,
                    FileSize = info is FileInfo file ? file.Length : 0
                };
            });
        }
    }
}
