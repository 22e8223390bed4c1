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

        /// <summary>
        /// Returns a copy of meta placed at path. Name and FullPath come from path, and the rest
        /// comes from meta. A null meta gives empty metadata.
        /// </summary>
        private static FileMetadataInfo WithPath(string path, IFileSystemItemMetadata meta)
        {
            meta = meta ?? new FileSystemItemMetadataExt();
            // Always typed File, even when meta carries the Directory attribute.
            var copy = new FileMetadataInfo(FileSystemItemType.File, meta.FileIdentity, meta.CustomData);
            // For example, C:\root\new.txt gives the name new.txt.
            copy.FileSystemItemMetadata.Name = System.IO.Path.GetFileName(path);
            copy.FileSystemItemMetadata.FullPath = path;
            copy.FileSystemItemMetadata.Attributes = meta.Attributes;
            copy.FileSystemItemMetadata.FileSize = meta.FileSize;
            copy.FileSystemItemMetadata.CreationTime = meta.CreationTime;
            copy.FileSystemItemMetadata.LastAccessTime = meta.LastAccessTime;
            copy.FileSystemItemMetadata.LastWriteTime = meta.LastWriteTime;
            return copy;
        }
    }
}
