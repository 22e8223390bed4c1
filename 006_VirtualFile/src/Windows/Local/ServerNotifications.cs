namespace VirtualFile.Windows.Local
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading.Tasks;
    using Interface;
    using Interface.File;
    using Placeholder;

    /// <summary>
    /// Interface containig method for synchronization between the service and provider
    /// </summary>
    internal class ServerNotifications : IServerNotifications
    {
        // Root path at locla userFileSystemPath (must end with backslash)
        private readonly string userFileSystemPath;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerNotifications"/> class
        /// </summary>
        /// <param name="userFileSystemPath">UserFileSystem path</param>
        internal ServerNotifications(string userFileSystemPath)
        {
            // Null is rejected here, so every later Path.Combine and placeholder call can assume a
            // non-null root.
            this.userFileSystemPath = userFileSystemPath ?? throw new ArgumentNullException(nameof(userFileSystemPath));
        }

        /// <summary>
        /// Create files or subdirectories on the server and returns the USN
        /// </summary>
        /// <param name="newItemsInfo">Informatio for synchronization</param>
        /// <returns>USN of the contractor</returns>
        public async Task<uint> CreateAsync(IFileSystemItemMetadata[] newItemsInfo)
        {
            // Directories and files are gathered first and created in one CreateAll call; an empty
            // input creates nothing and returns 0.
            List<IPlaceholderFile> items = new List<IPlaceholderFile>();
            uint usn = 0;
            foreach (var item in newItemsInfo)
            {
                // Any item carrying the Directory flag becomes a directory placeholder, whatever
                // its other attributes.
                if ((item.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    items.Add(new PlaceholderDirectory(item.Name)
                    {
                        CreationTime = item.CreationTime,
                        FileAttributes = item.Attributes,
                        LastAccessTime = item.LastAccessTime,
                        LastWriteTime = item.LastWriteTime
                    });
                }
                else
                {
                    // Only file placeholders get the USN property written; directory placeholders
                    // keep none.
                    items.Add(new PlaceholderFile(item.Name)
                    {
                        CreationTime = item.CreationTime,
                        FileAttributes = item.Attributes,
                        FileSize = item.FileSize,
                        LastAccessTime = item.LastAccessTime,
                        LastWriteTime = item.LastWriteTime,
                        [PlaceholderFile.UsnPropertyName] = item.Usn,
                    });

                    // Update only files
                    if (usn < item.Usn)
                    {
                        // The returned value is the highest USN among files only, e.g. files with
                        // 3 and 7 plus a directory give 7.
                        usn = item.Usn;
                    }
                }
            }

            PlaceholderFile.CreateAll(this.userFileSystemPath, items.ToArray());

            return usn;
        }

        /// <summary>
        /// Update last access time at server
        /// </summary>
        /// <param name="itemInfo">Meta-data of file or folder</param>
        /// <returns>Whether the file was updated or not</returns>
        public async Task<bool> UpdateAsync(IFileSystemItemMetadata itemInfo)
        {
            var localPlaceHolder = new PlaceholderItem(Path.Combine(this.userFileSystemPath, itemInfo.Name), ServiceConstants.VirtualDriveRoot);

            // A placeholder with no stored USN counts as 0, so a first update with remote USN 1
            // still passes the check below.
            var localUsn = (UInt32)(localPlaceHolder[PlaceholderFile.UsnPropertyName] ?? 0u);
            var remoteUsn = itemInfo.Usn;

            // The remote USN may be at most one above the local one: local 4 accepts remote 5 but
            // rejects remote 6. The increment is only for this comparison and is undone on the
            // rejecting path.
            if (remoteUsn <= ++localUsn)
            {
                return true;
            }
            else
            {
                // local less at one !!!
                itemInfo.Usn = --localUsn;

                // On rejection the metadata's USN is overwritten with the local value, so the
                // caller sees what the local side holds.
                return false;
            }
        }

        /// <summary>
        /// Delete files or subdirectories in the file system
        /// </summary>
        /// <returns>Whether the file was deleted or not</returns>
        public async Task<bool> DeleteAsync()
        {
            PlaceholderFile.Delete(this.userFileSystemPath);
            return true;
        }

        /// <summary>
        /// Move the file or directory to the specified location
        /// </summary>
        /// <param name="userFileSystemNewPath">Destination directory or file</param>
        /// <returns>Whether the item has been moved or not</returns>
        public async Task<bool> MoveToAsync(string userFileSystemNewPath)
        {
            var userFileSystemDirectory = Path.GetDirectoryName(userFileSystemNewPath);
            var userFileSystemFile = Path.GetFileName(userFileSystemNewPath);

            // When the target is an existing directory the item is moved inside it under its own
            // name; otherwise the target is taken as the full new path (of a folder or a file).
            if (Directory.Exists(userFileSystemNewPath))
            {
                // this directory (without base directory)
                var directoryInfo = new DirectoryInfo(this.userFileSystemPath);

                var newDirectory = Path.Combine(userFileSystemNewPath, directoryInfo.Name);

                directoryInfo.MoveTo(newDirectory);

                // What was kept for the old path goes once the item has moved.
                PlaceholderFile.Delete(this.userFileSystemPath);
            }
            else if (Directory.Exists(this.userFileSystemPath))
            {
                Directory.Move(this.userFileSystemPath, userFileSystemNewPath);

                PlaceholderFile.Delete(this.userFileSystemPath);
            }
            else
            {
                File.Move(this.userFileSystemPath, Path.Combine(userFileSystemDirectory, userFileSystemFile));

                PlaceholderFile.Delete(this.userFileSystemPath);
            }

            return true;
        }
    }
}
