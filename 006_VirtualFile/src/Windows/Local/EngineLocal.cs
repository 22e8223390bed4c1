/*
 * Runs the engine against a local folder that stands in as remote storage. The constructor builds
 * a MappingLocal between the user file system root and the remote storage root from settings.
 * Start runs the base startup, then creates a monitor over the user file system root and starts
 * the remote monitor. Stop disposes both watchers before the base shutdown. The notification
 * factories create a new server or client notification object for each path they are asked about.
 */
using VirtualFile.Exceptions;
using VirtualFile.Interface;
using VirtualFile.Windows.Engines;
using VirtualFile.Windows.FileSystem;
using VirtualFile.Windows.Placeholder;
using Vanara.PInvoke;

namespace VirtualFile.Windows.Local
{
    /// <summary>
    /// 本地模拟
    /// </summary>
    public partial class EngineLocal : Engine
    {
        /// <summary>
        /// 文件监视
        /// </summary>
        private UserFileSystemMonitor fileWatcher;

        public EngineLocal(Settings settings, ILogger logger = null) : base(settings, logger)
        {
            pathMapping = new MappingLocal(this, settings.UserFileSystemRootPath, settings.RemoteStorageRootPath);
        }

        /// <inheritdoc />
        public override void Start()
        {
            base.Start();
            fileWatcher = new UserFileSystemMonitor(settings.UserFileSystemRootPath, this, logger);
            StartRemoteMonitor();
        }

        /// <inheritdoc />
        public override void Stop()
        {
            // The null-conditional calls let Stop run even when Start never ran and the watchers
            // were never created.
            fileWatcher?.Dispose();
            remoteWatcher?.Dispose();
            base.Stop();
        }

        /// <inheritdoc />
        public override IServerNotifications ServerNotifications(string userFileSystemPath)
        {
            return new ServerNotifications(userFileSystemPath);
        }

        /// <inheritdoc />
        public override IClientNotificationsWindows ClientNotifications(string userFileSystemPath, ILogger logger)
        {
            return new VirtualFile.Windows.Remote.ClientNotificationsWindows(userFileSystemPath, this, logger);
        }
    }
}
