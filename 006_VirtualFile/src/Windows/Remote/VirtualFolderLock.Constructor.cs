using VirtualFile.Interface;

namespace VirtualFile.Windows.Remote
{
    /// <summary>
    /// A folder of the WebDAV remote.
    /// </summary>
    public partial class VirtualFolderLock
    {
        public VirtualFolderLock(string userFileSystemPath, EngineRemote engine, ILogger logger) : base(userFileSystemPath, engine, logger)
        {
        }
    }
}
