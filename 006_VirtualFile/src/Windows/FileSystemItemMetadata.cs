/*
 * Plain settable record of a file or folder's metadata that serves both metadata interfaces.
 * Through IFolderMetadata it exposes the DateTime fields as nullable DateTimeOffset values,
 * treating a default DateTime as no value.
 */
using System;
using System.IO;
using VirtualFile.Interface.File;

namespace VirtualFile.Windows
{
    /// <summary>
    /// Metadata of one file or folder as the placeholder keeps it.
    /// </summary>
    public class FileSystemItemMetadata : IFileSystemItemMetadata, IFolderMetadata
    {
        public string Name { get; set; }

        public FileAttributes Attributes { get; set; }

        /// <summary>
        /// Attributes under the other name the files use.
        /// </summary>
        public FileAttributes FileAttributes { get => Attributes; set => Attributes = value; }

        public DateTime CreationTime { get; set; }

        public DateTime LastAccessTime { get; set; }

        public DateTime LastWriteTime { get; set; }

        public DateTime ChangeTime { get; set; }

        public long FileSize { get; set; }

        public byte[] FileIdentity { get; set; }

        public byte[] CustomData { get; set; }

        public uint Usn { get; set; }

        public string ETag { get; set; }

        /// <summary>
        /// default(DateTime) maps to null; any other value becomes a DateTimeOffset whose offset
        /// follows the value's Kind, zero for Utc and the local offset otherwise.
        /// </summary>
        public DateTimeOffset? CreatedTime => CreationTime == default ? null : new DateTimeOffset(CreationTime);

        public DateTimeOffset? ModifyTime => LastWriteTime == default ? null : new DateTimeOffset(LastWriteTime);

        /// <summary>
        /// Implemented explicitly so the class's own LastAccessTime keeps its DateTime type.
        /// </summary>
        DateTimeOffset? IFolderMetadata.LastAccessTime => LastAccessTime == default ? null : new DateTimeOffset(LastAccessTime);

        /// <summary>
        /// Shares ModifyTime's conversion, so both names give the same value for LastWriteTime.
        /// </summary>
        DateTimeOffset? IFolderMetadata.LastWriteTime => ModifyTime;
    }
}
