/*
 * Adds a file size in bytes to the extended item metadata, satisfying the file metadata interface.
 */
using System.Diagnostics;

namespace VirtualFile.Windows.FileSystem
{
    public class FileMetadataExt : FileSystemItemMetadataExt, Interface.File.IFileMetadata
    {
        /// <summary>
        /// The debugger hides this field, so the size shows only through Length.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private long length;

        /// <summary>
        /// Get the file size in byte
        /// </summary>
        public long Length {
            get {
                return length;
            }
            set {
                length = value;
            }
        }
    }
}
