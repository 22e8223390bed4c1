using VirtualFile.Interface.File;
using VirtualFile.Windows.Placeholder;

namespace VirtualFile.Windows.FileSystem
{
    /// <summary>
    /// A file of the user file system, by the metadata a filter request carried.
    /// </summary>
    internal class FileItem : IFile
    {
        protected readonly FileMetadataInfo info;

        internal FileItem(FileMetadataInfo info)
        {
            this.info = info;
        }

        public string FullPath => info.FileSystemItemMetadata.FullPath;

        public string Fullname => FullPath;

        public IFileSystemItemMetadata Meta => info.FileSystemItemMetadata;

        public byte[] FileSystemItemId => info.ItemId;

        public LockMode LockModifier { get; set; } = LockMode.Unlocked;

        /// <summary>
        /// True when the placeholder at FullPath is marked in sync.
        /// </summary>
        public bool IsSynced()
        {
            var placeholder = PlaceholderItem.GetItem(FullPath);
            return placeholder != null && placeholder.GetInSync();
        }
    }
}
