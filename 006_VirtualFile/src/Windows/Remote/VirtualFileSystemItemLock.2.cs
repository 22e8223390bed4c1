using VirtualFile.Interface.File;

namespace VirtualFile.Windows.Remote
{
    public abstract partial class VirtualFileSystemItemLock
    {
        public string FullPath => UserFileSystemPath;

        public string Fullname => UserFileSystemPath;

        /// <summary>
        /// The item's metadata on the server (a PROPFIND).
        /// </summary>
        public IFileSystemItemMetadata Meta => Engine.pathMapping.ReverseMapItemAsync(RemoteStoragePath).Result;

        public byte[] FileSystemItemId => ((FileSystemItemMetadataExt)Meta).ItemId;
    }
}
