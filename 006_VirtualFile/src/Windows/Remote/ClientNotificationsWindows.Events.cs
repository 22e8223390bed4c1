using VirtualFile.Common.Windows;
using VirtualFile.Interface;
using VirtualFile.Windows.Context;
using VirtualFile.Windows.Placeholder;

namespace VirtualFile.Windows.Remote
{
    partial class ClientNotificationsWindows
    {
        /// <summary>
        /// For the item of a filter request.
        /// </summary>
        internal ClientNotificationsWindows(WindowsOperationContext operationContext)
            : this(operationContext.UserFileSystemPath, operationContext.Engine,
                   operationContext.Engine?.logger ?? new Logger(nameof(ClientNotificationsWindows)))
        {
        }

        /// <summary>
        /// Nothing to do for the item.
        /// </summary>
        internal void EventNone()
        {
        }

        /// <summary>
        /// The file could not be opened here because another party locks it.
        /// </summary>
        internal void EventFileOpenError()
        {
            this.logger.LogError("The file is locked by another user.", this.userFileSystemPath);
        }

        /// <summary>
        /// The file differs from the remote copy: its placeholder is marked not in sync.
        /// </summary>
        internal void EventFileModifiedPlaceholder()
        {
            var placeholder = PlaceholderItem.GetItem(this.userFileSystemPath);
            placeholder?.UpdateSyncStatus(false);
        }
    }
}
