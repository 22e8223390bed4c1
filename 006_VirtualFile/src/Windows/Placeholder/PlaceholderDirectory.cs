using System.IO;

namespace VirtualFile.Windows.Placeholder
{
    public class PlaceholderDirectory : PlaceholderItem
    {
        /// <summary>
        /// An existing folder, or one to be created by PlaceholderFile.CreateAll.
        /// </summary>
        public PlaceholderDirectory(string path) : base(path, toCreate: !Directory.Exists(path))
        {
            FileAttributes = FileAttributes.Directory;
        }
    }
}
