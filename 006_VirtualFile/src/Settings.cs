namespace VirtualFile
{
    /// <summary>
    /// What an engine is started with.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// The local sync root.
        /// </summary>
        public string UserFileSystemRootPath { get; set; }

        /// <summary>
        /// Root of the remote storage (a folder or a server address).
        /// </summary>
        public string RemoteStorageRootPath { get; set; }
    }
}
