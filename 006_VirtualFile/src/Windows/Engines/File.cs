using VirtualFile.Interface.File;
using VirtualFile.Windows.FileSystem;

namespace VirtualFile.Windows.Engines
{
    /// <summary>
    /// A file known by its path (e.g. the target of a rename) with the metadata of another item.
    /// </summary>
    internal class File : FileItem
    {
        internal File(Identity<string> path, IFileSystemItemMetadata meta)
            : base(WithPath(path.Value, meta))
        {
        }

        private static FileMetadataInfo WithPath(string path, IFileSystemItemMetadata meta)
        {
            var info = new FileMetadataInfo(meta ?? new FileSystemItemMetadataExt());
            var copy = new FileMetadataInfo(FileSystemItemType.File, info.ItemId, info.Data);
            copy.FileSystemItemMetadata.Name = System.IO.Path.GetFileName(path);
            copy.FileSystemItemMetadata.FullPath = path;
            copy.FileSystemItemMetadata.Attributes = info.FileSystemItemMetadata.Attributes;
            copy.FileSystemItemMetadata.FileSize = info.FileSystemItemMetadata.FileSize;
            copy.FileSystemItemMetadata.CreationTime = info.FileSystemItemMetadata.CreationTime;
            copy.FileSystemItemMetadata.LastAccessTime = info.FileSystemItemMetadata.LastAccessTime;
            copy.FileSystemItemMetadata.LastWriteTime = info.FileSystemItemMetadata.LastWriteTime;
            return copy;
        }
    }
}
