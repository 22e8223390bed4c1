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

        /// <summary>
        /// What the user may do to the remote storage (the permission the host is started with): rename
        /// or move, upload (create and update), delete. All by default.
        /// </summary>
        public bool CanRename { get; set; } = true;

        public bool CanUpload { get; set; } = true;

        public bool CanDelete { get; set; } = true;
    }
}
