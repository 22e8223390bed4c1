/*
 * Passes a FileSystemBasicInfoSample's size, attributes, creation and access times through as
 * read-only properties; FileSystemItemMetadataExt.Fmtdata uses them instead of reading the item
 * from disk.
 */
using System;
using System.IO;

namespace VirtualFile.Windows.FileSystem
{
    /// <summary>
    /// Basic info (size, attributes, creation and access times) of an item.
    /// </summary>
    public class FileSystemBasicInfoWrapper
    {
        private readonly FileSystemBasicInfoSample sample;

        public FileSystemBasicInfoWrapper(FileSystemBasicInfoSample sample)
        {
            // A null sample is refused here, so the properties below never need their own null
            // check.
            this.sample = sample ?? throw new ArgumentNullException(nameof(sample));
        }

        public long FileSize => sample.FileSize;
        public FileAttributes Attributes => sample.Attributes;
        public DateTime CreationTime => sample.CreationTime;
        public DateTime LastAccessTime => sample.LastAccessTime;
    }
}
