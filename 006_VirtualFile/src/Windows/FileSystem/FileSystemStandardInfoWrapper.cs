using System;

namespace VirtualFile.Windows.FileSystem
{
    /// <summary>
    /// Standard info (kind and the three times) of an item.
    /// </summary>
    public class FileSystemStandardInfoWrapper
    {
        private readonly FileSystemStandardInfoSample sample;

        public FileSystemStandardInfoWrapper(FileSystemStandardInfoSample sample)
        {
            // Null is refused here, so the getters below never need a check.
            this.sample = sample ?? throw new ArgumentNullException(nameof(sample));
        }

        /// <summary>
        /// Each getter reads the sample on every call and caches nothing.
        /// </summary>
        public bool IsDirectory => sample.IsDirectory;
        public DateTime CreationTime => sample.CreationTime;
        public DateTime LastAccessTime => sample.LastAccessTime;
        public DateTime LastWriteTime => sample.LastWriteTime;
    }
}
