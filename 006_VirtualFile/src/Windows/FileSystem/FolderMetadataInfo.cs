namespace VirtualFile.Windows.FileSystem
{
    /// <summary>
    /// The info of an item taken as a folder.
    /// </summary>
    internal class FolderMetadataInfo : FileMetadataInfo
    {
        internal FolderMetadataInfo(FileMetadataInfo info) : base(info)
        {
            type = FileSystemItemType.Folder;
            FileSystemItemMetadata.Attributes |= System.IO.FileAttributes.Directory;
        }
    }
}
