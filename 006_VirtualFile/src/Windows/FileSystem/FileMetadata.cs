namespace VirtualFile.Windows.FileSystem
{
    /// <summary>
    /// Represent the file information about the server.<br/>
    /// Can be use update a  FileInfo stand 
    /// </summary>
    public class FileMetadata : FileSystemItemMetadata, Interface.File.IFileMetadata
    {
        /// <summary>
        /// This is a long so sizes above 2 GB fit, since an int tops out at 2,147,483,647 bytes.
        /// </summary>
        private long length;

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
