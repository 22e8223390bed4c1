namespace VirtualFile.Windows.Remote
{
    /// <summary>
    /// The lock entry a folder listing reports ahead of the children; ExternalData is its server address.
    /// </summary>
    public class VirtualItemLockMetadata : VirtualFileSystemItemMetadataExt
    {
    }
}
