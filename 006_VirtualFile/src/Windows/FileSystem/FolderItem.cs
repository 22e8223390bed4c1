using VirtualFile.Interface.File;

namespace VirtualFile.Windows.FileSystem
{
    /// <summary>
    /// A folder of the user file system, by the metadata a filter request carried.
    /// </summary>
    internal class FolderItem : IFolder
    {
        private readonly FolderMetadataInfo info;

        internal FolderItem(FolderMetadataInfo info)
        {
            this.info = info;
        }

        public string FullPath => info.FileSystemItemMetadata.FullPath;

        public string Fullname => FullPath;

        public IFileSystemItemMetadata Meta => info.FileSystemItemMetadata;

        public byte[] FileSystemItemId => info.ItemId;
    }
}
