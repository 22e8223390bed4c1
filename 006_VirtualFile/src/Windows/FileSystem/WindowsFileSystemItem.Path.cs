using System.IO;
using VirtualFile.Windows.Engines;

namespace VirtualFile.Windows.FileSystem
{
    public partial class WindowsFileSystemItem
    {
        private readonly Engine engine;

        /// <summary>
        /// An existing file or folder of the user file system; FileNotFoundException when there is none.
        /// </summary>
        public WindowsFileSystemItem(Engine engine, string path)
        {
            if (!VirtualFile.Helper.FileHelper.Exists(path))
                throw new FileNotFoundException(path);
            this.engine = engine;
            Path = System.IO.Path.GetFullPath(path);
        }

        public string Path { get; }

        public bool IsDirectory => Directory.Exists(Path);

        /// <summary>
        /// The folder holding the item; null for a root.
        /// </summary>
        public WindowsFileSystemItem Parent
        {
            get
            {
                var parent = System.IO.Path.GetDirectoryName(Path);
                return parent == null ? null : new WindowsFileSystemItem(engine, parent);
            }
        }
    }
}
