namespace VirtualFile.Windows.FileSystem
{
    /// <summary>
    /// A file or folder of the remote storage, by its full path.
    /// </summary>
    public class FileSystemItem
    {
        public string FullName { get; }

        public bool IsDirectory { get; }

        private FileSystemItem(string fullName, bool isDirectory)
        {
            FullName = fullName;
            IsDirectory = isDirectory;
        }

        public static FileSystemItem CreateFile(string fullName) => new FileSystemItem(fullName, false);

        public static FileSystemItem CreateDirectory(string fullName) => new FileSystemItem(fullName, true);
    }
}
