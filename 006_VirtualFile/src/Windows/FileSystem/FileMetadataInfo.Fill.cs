/*
 * Fills a FileMetadataInfo's item type, identity, custom data and metadata object, either from a
 * raw type, id and data or from an IFileSystemItemMetadata. The copy constructor runs the raw path
 * and then takes over the source's metadata object. Both paths keep ItemId and Data equal to the
 * metadata's FileIdentity and CustomData.
 */
using System.IO;

namespace VirtualFile.Windows.FileSystem
{
    internal partial class FileMetadataInfo
    {
        /// <summary>
        /// The metadata the info was made from, or one rebuilt from the id and data.
        /// </summary>
        internal FileSystemItemMetadataExt FileSystemItemMetadata { get; private set; }

        /// <summary>
        /// Runs the three-argument constructor first and then replaces the metadata it built with
        /// the source's instance, so the copy shares that object and keeps its name, times and
        /// size.
        /// </summary>
        internal FileMetadataInfo(FileMetadataInfo other)
            : this(other.type, other.ItemId, other.Data)
        {
            FileSystemItemMetadata = other.FileSystemItemMetadata;
        }

        /// <summary>
        /// The rebuilt metadata carries only identity, custom data and attributes; name, times and
        /// size stay at their defaults.
        /// </summary>
        private void Fill(FileSystemItemType type, byte[] itemID, byte[] data)
        {
            this.type = type;
            ItemId = itemID;
            Data = data;
            FileSystemItemMetadata = new FileSystemItemMetadataExt
            {
                FileIdentity = itemID,
                CustomData = data,
                Attributes = type == FileSystemItemType.Folder ? FileAttributes.Directory : FileAttributes.Normal
            };
        }

        /// <summary>
        /// The byte arrays are taken by reference from meta, not cloned.
        /// </summary>
        private void Fill(Interface.File.IFileSystemItemMetadata meta)
        {
            // A folder by its Directory attribute, else a file.
            type = (meta.Attributes & FileAttributes.Directory) == FileAttributes.Directory
                ? FileSystemItemType.Folder
                : FileSystemItemType.File;
            ItemId = meta.FileIdentity;
            Data = meta.CustomData;
            // An existing FileSystemItemMetadataExt is reused as is; any other implementation is
            // copied field by field, with ChangeTime taken from LastWriteTime.
            FileSystemItemMetadata = meta as FileSystemItemMetadataExt ?? new FileSystemItemMetadataExt
            {
                Name = meta.Name,
                Attributes = meta.Attributes,
                CreationTime = meta.CreationTime,
                LastAccessTime = meta.LastAccessTime,
                LastWriteTime = meta.LastWriteTime,
                ChangeTime = meta.LastWriteTime,
                FileSize = meta.FileSize,
                FileIdentity = meta.FileIdentity,
                CustomData = meta.CustomData,
                Usn = meta.Usn
            };
        }

    }
}
