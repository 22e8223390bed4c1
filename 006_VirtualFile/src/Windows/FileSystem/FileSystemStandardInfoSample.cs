using System;

namespace VirtualFile.Windows.FileSystem
{
    /// <summary>
    /// Standard info of an item given as values rather than read from disk.
    /// </summary>
    public class FileSystemStandardInfoSample
    {
        public bool IsDirectory { get; }
        public DateTime CreationTime { get; }
        public DateTime LastAccessTime { get; }
        public DateTime LastWriteTime { get; }

        public FileSystemStandardInfoSample(bool isDirectory, DateTime creationTime, DateTime lastAccessTime, DateTime lastWriteTime)
        {
            IsDirectory = isDirectory;
            CreationTime = creationTime;
            LastAccessTime = lastAccessTime;
            LastWriteTime = lastWriteTime;
        }
    }
}
