using Newtonsoft.Json;
using System.IO;

namespace VirtualFile.Windows.FileSystem
{
    /// <summary>
    /// The class use to share info between the WindowsFolderProvider and the WindowsViewProvider, because we cant do it with static method.
    /// For any change, edit this class AND WindowsFolderProviderInfo.cs!!
    /// </summary>
    internal partial class FileMetadataInfo
    {

        /// <summary>
        /// This stays Unknow until a constructor sets it, so readers must handle that value.
        /// </summary>
        internal FileSystemItemType type = FileSystemItemType.Unknow;
        internal byte[] ItemId;
        internal byte[] Data;

        /// <summary>
        /// Private, so outside code must give a type and an item id, or a metadata object.
        /// </summary>
        private FileMetadataInfo() { }

        /// <summary>
        /// data defaults to null, so callers with no extra payload can leave it out.
        /// </summary>
        internal FileMetadataInfo(FileSystemItemType type, byte[] itemID, byte[] data = null)
        {
            Fill(type, itemID, data);
        }

        internal FileMetadataInfo(Interface.File.IFileSystemItemMetadata meta)
        {
            Fill(meta);
        }
    }
}
