using System;

namespace VirtualFile.Windows.Remote
{
    /// <summary>
    /// The server addresses of the remote root: an item's WebDAV address, and where the server lists an
    /// item's lock entry (a placeholder layout: the folder .locks under the root; a server without it lists none).
    /// </summary>
    public class RemoteConnectionSettings
    {
        private readonly string remoteRootPath;

        public RemoteConnectionSettings(string remoteRootPath)
        {
            this.remoteRootPath = remoteRootPath.TrimEnd('/');
        }

        /// <summary>
        /// The server address of a path under the remote root ("/a/b.txt").
        /// </summary>
        public string WebDavPath(string path) => path.MakeAbsolute(remoteRootPath);

        /// <summary>
        /// The server path under which the lock entries stand.
        /// </summary>
        public string ItemLockUri => new Uri(remoteRootPath + "/.locks/").AbsolutePath;

        public string ConvertPathToLockUri(string path) => path.MakeAbsolute(remoteRootPath + "/.locks");
    }
}
