using System;
using System.IO;
using System.Text;
using VirtualFile.Windows.FileSystem;

namespace VirtualFile.Windows
{
    /// <summary>
    /// Metadata of a remote item as a mapping reports it: the item itself (FileSystemItem) and/or the
    /// info read for it (wrappers). Fmtdata, FileNameRelative and ItemId are what a placeholder is made from.
    /// </summary>
    public class FileSystemItemMetadataExt : FileSystemItemMetadata
    {
        public FileSystemItem FileSystemItem { get; set; }

        public FileSystemBasicInfoWrapper BasicInfoWrapper { get; set; }

        public FileSystemStandardInfoWrapper StandardInfoWrapper { get; set; }

        public string NameInfoName { get; set; }

        /// <summary>
        /// Full local path of the item, when known.
        /// </summary>
        public string FullPath { get; set; }

        /// <summary>
        /// FileSize under the other name the files use.
        /// </summary>
        public long Size { get => FileSize; set => FileSize = value; }

        /// <summary>
        /// The names the WebDAV mapping (MappingRemote) fills: the remote address, and the fields above under other names.
        /// </summary>
        public string Uri { get; set; }
        public string ItemName { get => Name; set => Name = value; }
        public DateTime CreationTimeUtc { get => CreationTime; set => CreationTime = value; }
        public DateTime LastWriteTimeUtc { get => LastWriteTime; set => LastWriteTime = value; }
        public DateTime LastAccessTimeUtc { get => LastAccessTime; set => LastAccessTime = value; }
        public DateTime LastMetadataChangeTimeUtc { get => ChangeTime; set => ChangeTime = value; }
        public DateTime ChangeTimeUtc { get => ChangeTime; set => ChangeTime = value; }
        public bool IsDirectory { get => (Attributes & FileAttributes.Directory) != 0; set => Attributes = value ? Attributes | FileAttributes.Directory : Attributes & ~FileAttributes.Directory; }
        public bool IsRegularFile { get => !IsDirectory; set => IsDirectory = !value; }
        public bool IsArchive { get => (Attributes & FileAttributes.Archive) != 0; set => Attributes = value ? Attributes | FileAttributes.Archive : Attributes & ~FileAttributes.Archive; }
        public PlaceholderState PlaceholderState { get; set; }
        public long AllocationSize { get; set; }
        public object ExtendedItemInfo { get; set; }

        /// <summary>
        /// Name of the placeholder in its folder: the name info, else the item's file name, else Name.
        /// </summary>
        public string FileNameRelative =>
            NameInfoName ?? (FileSystemItem != null ? Path.GetFileName(FileSystemItem.FullName) : Name);

        /// <summary>
        /// The identity of the placeholder; the relative name when none was given.
        /// </summary>
        public byte[] ItemId => FileIdentity ?? Encoding.Unicode.GetBytes(FileNameRelative ?? "");

        /// <summary>
        /// The placeholder's metadata: the item's own info read from disk, overridden by the basic info
        /// (size, attributes, times) and the standard info (kind, times) when they are given.
        /// </summary>
        public FileSystemItemMetadata Fmtdata
        {
            get
            {
                var m = new FileSystemItemMetadata
                {
                    Name = FileNameRelative,
                    Attributes = Attributes,
                    FileSize = FileSize,
                    CreationTime = CreationTime,
                    LastAccessTime = LastAccessTime,
                    LastWriteTime = LastWriteTime,
                    ChangeTime = ChangeTime,
                    FileIdentity = ItemId,
                    CustomData = CustomData,
                    Usn = Usn,
                    ETag = ETag
                };

                if (FileSystemItem != null && BasicInfoWrapper == null)
                {
                    FileSystemInfo info = FileSystemItem.IsDirectory
                        ? new DirectoryInfo(FileSystemItem.FullName)
                        : new FileInfo(FileSystemItem.FullName);
                    if (info.Exists)
                    {
                        m.Attributes = info.Attributes;
                        m.FileSize = info is FileInfo fi ? fi.Length : 0;
                        m.CreationTime = info.CreationTime;
                        m.LastAccessTime = info.LastAccessTime;
                        m.LastWriteTime = info.LastWriteTime;
                        m.ChangeTime = info.LastWriteTime;
                    }
                    else if (FileSystemItem.IsDirectory)
                    {
                        m.Attributes |= FileAttributes.Directory;
                    }
                }

                if (BasicInfoWrapper != null)
                {
                    m.FileSize = BasicInfoWrapper.FileSize;
                    m.Attributes = BasicInfoWrapper.Attributes;
                    m.CreationTime = BasicInfoWrapper.CreationTime;
                    m.LastAccessTime = BasicInfoWrapper.LastAccessTime;
                }

                if (StandardInfoWrapper != null)
                {
                    m.CreationTime = StandardInfoWrapper.CreationTime;
                    m.LastAccessTime = StandardInfoWrapper.LastAccessTime;
                    m.LastWriteTime = StandardInfoWrapper.LastWriteTime;
                    m.ChangeTime = StandardInfoWrapper.LastWriteTime;
                    if (StandardInfoWrapper.IsDirectory)
                        m.Attributes |= FileAttributes.Directory;
                    else
                        m.Attributes &= ~FileAttributes.Directory;
                }

                return m;
            }
        }
    }
}
