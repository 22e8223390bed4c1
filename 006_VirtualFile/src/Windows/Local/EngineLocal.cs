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
    public abstract class EngineLocal : Engine
    {
        /// <summary>
        /// 文件监视
        /// </summary>
        private readonly UserFileSystemMonitor fileWatcher;

        /// <inheritdoc />
        public override void Start()
        {
        }

        /// <inheritdoc />
        public override void Stop()
        {
        }

        /// <inheritdoc />
        public override IServerNotifications ServerNotifications(string userFileSystemPath)
        {
            // This local engine provides no server notifications; callers must handle null.
            return null;
        }

        /// <inheritdoc />
        public override IClientNotificationsWindows ClientNotifications(string userFileSystemPath, ILogger logger)
        {
            // No client notifications either, so callers get null here too.
            return null;
        }
    }
}
