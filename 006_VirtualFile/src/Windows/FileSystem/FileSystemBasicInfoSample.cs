using System;
using System.IO;

namespace VirtualFile.Windows.FileSystem
{
    /// <summary>
    /// Basic info of an item given as values rather than read from disk.
    /// </summary>
    public class FileSystemBasicInfoSample
    {
        public long FileSize { get; }
        public FileAttributes Attributes { get; }
        public DateTime CreationTime { get; }
        public DateTime LastAccessTime { get; }

        public FileSystemBasicInfoSample(long fileSize, FileAttributes attributes, DateTime creationTime, DateTime lastAccessTime)
        {
            FileSize = fileSize;
            Attributes = attributes;
            CreationTime = creationTime;
            LastAccessTime = lastAccessTime;
        }
    }
}
