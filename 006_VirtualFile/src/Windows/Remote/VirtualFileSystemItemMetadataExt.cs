using VirtualFile.Interface.File;

namespace VirtualFile.Windows.Remote
{
    /// <summary>
    /// A server resource's metadata as a listing reports it (a placeholder is made from it), with its external data.
    /// </summary>
    public class VirtualFileSystemItemMetadataExt : FileSystemItemMetadataExt
    {
        public string ExternalData { get; set; }

        public static FileSystemItemMetadataExt ConvertFrom(IFileSystemItemMetadata meta)
        {
            return new VirtualFileSystemItemMetadataExt
            {
                Name = meta.Name,
                Attributes = meta.Attributes,
                FileSize = meta.FileSize,
                CreationTime = meta.CreationTime,
                LastAccessTime = meta.LastAccessTime,
                LastWriteTime = meta.LastWriteTime,
                ChangeTime = meta.LastWriteTime,
                ETag = (meta as FileSystemItemMetadata)?.ETag,
                ExternalData = (meta as VirtualFileSystemItemMetadata)?.ExternalData,
                PlaceholderState = PlaceholderState.Placeholder | PlaceholderState.Partial
            };
        }
    }
}
