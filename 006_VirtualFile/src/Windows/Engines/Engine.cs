/*
 * An abstract base for an engine that serves one user file system root and reports what happens to
 * it. The constructor sets up the settings, a logger, a per-path lock registry and a SyncProvider
 * for the root. Start registers the root as a sync root if it is not already registered, then
 * starts the provider. Stop stops the provider. Each of these steps moves State, and StateChanged
 * fires only when the value actually changes. LogError and LogMessage write to the logger and then
 * raise the Error or Message event. Subclasses supply item lookup and the notification objects,
 * and FilterAsync turns the settings' permissions into per-operation decisions.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using VirtualFile.Exceptions;
using VirtualFile.Windows.FileSystem;
using VirtualFile;

namespace VirtualFile.Windows.Engines
{
    using SafeFileHandle = Microsoft.Win32.SafeHandles.SafeFileHandle;
    using SafeHandle = Microsoft.Win32.SafeHandles.SafeFileHandle;
    using VirtualFile.Interface.File;

    public abstract partial class Engine : VirtualFile.Interface.IEngine, IDisposable
    {
        private bool throwExceptions = true;

        /// <summary>
        /// Per-engine registry that hands out at most one FileLock per path until that lock is
        /// disposed.
        /// </summary>
        internal readonly SafeFileLock safeLock;
        public readonly VirtualFile.Interface.ILogger logger;
        public readonly Settings settings;
        public VirtualFile.Interface.IMapping pathMapping;
        private bool autoLock = false;

        protected Engine(Settings settings, VirtualFile.Interface.ILogger logger = null)
        {
            this.settings = settings;
            // With no logger given, a logger named after the concrete subclass is used, because
            // GetType() returns the derived type and not Engine.
            this.logger = logger ?? new VirtualFile.Common.Windows.Logger(GetType().Name);
            this.safeLock = new SafeFileLock(this.logger);
            // The root path string is passed once, at construction, so the provider keeps that
            // value even if the settings later point elsewhere.
            this.provider = new SyncProvider(this, settings?.UserFileSystemRootPath, this.logger);
        }

        /// <summary>
        /// Если равен <c>true</c> то Engine будет обрабатывать все .Net исключения как свои.
        /// </summary>
        public bool ThrowExceptions { get => throwExceptions; set => throwExceptions = value; }

        public bool AutoLock { get => autoLock; set => autoLock = value; }

        /// <summary>
        /// Состояние файловой системы.
        /// </summary>
        private EngineState state;
        public EngineState State
        {
            get => state;
            protected set
            {
                // Setting the current value again raises nothing. Start therefore raises exactly
                // two events: one into Starting and one from Starting into Running.
                if (state != value)
                {
                    // The old value is captured before the field is overwritten, so the event args
                    // carry both states.
                    EngineState oldValue = state;
                    state = value;

                    // The event is raised after the field changes, so a handler that reads State
                    // sees the new value.
                    OnStateChanged(new StateChangeEventArgs { NewState = state, OldState = oldValue });
                }
            }
        }

        private StateChangedEventHandler stateChanged;
        /// <summary>
        /// The add and remove accessors wrap the private delegate, and OnStateChanged is the only
        /// place that invokes it.
        /// </summary>
        public event StateChangedEventHandler StateChanged { add { stateChanged += value; } remove { stateChanged -= value; } }

        /// <summary>
        /// Событие возникает при ошибке
        /// </summary>
        private EngineErrorEventHandler errorHandle;
        public event EngineErrorEventHandler Error { add { errorHandle += value; } remove { errorHandle -= value; } }
        private EngineMessageEventHandler messageHandle;
        public event EngineMessageEventHandler Message { add { messageHandle += value; } remove { messageHandle -= value; } }

        private readonly SyncProvider provider;

        public abstract Task<IFileSystemItem> GetFileSystemItemAsync(string userFileSystemPath, FileSystemItemType itemType, byte[] itemId = null);

        /// <summary>
        /// Decides for a given operation, path and optional new path whether the operation is
        /// handled, returning the result asynchronously: true when the settings forbid it, so it is
        /// filtered out and not done.
        /// </summary>
        public virtual Task<bool> FilterAsync(OperationType operationType, string userFileSystemPath, string userFileSystemNewPath = null, VirtualFile.Interface.OperationContext.IOperationContext operationContext = null)
        {
            // Create and Update share one permission, so with CanUpload false both return true and
            // are filtered. Any operation type not listed here is never filtered by this base
            // method.
            switch (operationType)
            {
                case OperationType.Delete: return Task.FromResult(!settings.CanDelete);
                case OperationType.Move: return Task.FromResult(!settings.CanRename);
                case OperationType.Create:
                case OperationType.Update: return Task.FromResult(!settings.CanUpload);
                default: return Task.FromResult(false);
            }
        }

        /// <summary>
        /// The file or folder item for a remote item's metadata.
        /// </summary>
        protected static IFileSystemItem Item(FileSystemItemMetadataExt meta)
        {
            // The wrapped metadata's type decides the result: a folder gets a FolderMetadataInfo
            // built from the same info, and anything else becomes a FileItem.
            var info = new FileMetadataInfo(meta);
            return info.type == FileSystemItemType.Folder ? new FolderItem(new FolderMetadataInfo(info)) : new FileItem(info);
        }

        /// <summary>
        /// Registers the sync root and connects it to the Cloud Filter API.
        /// </summary>
        public virtual void Start()
        {
            // If registration or provider.Start throws, State stays Starting, because Running is
            // set only after both return.
            State = EngineState.Starting;
            RegisterSyncRootAsync();
            provider.Start();
            State = EngineState.Running;
            LogMessage("Started", settings.UserFileSystemRootPath);
        }

        public virtual void Stop()
        {
            // Stop runs whatever the current state is. Calling it a second time calls
            // provider.Stop again and raises Stopping and then Stopped once more.
            State = EngineState.Stopping;
            provider.Stop();
            State = EngineState.Stopped;
            LogMessage("Stopped", settings.UserFileSystemRootPath);
        }

        private bool isDispose = false;

        public abstract VirtualFile.Interface.IServerNotifications ServerNotifications(string userFileSystemPath);

        public abstract VirtualFile.Interface.IClientNotificationsWindows ClientNotifications(string userFileSystemPath, VirtualFile.Interface.ILogger logger);

        /// <summary>
        /// The sync root is registered once, under an id made from its folder.
        /// </summary>
        private void RegisterSyncRootAsync()
        {
            var root = settings.UserFileSystemRootPath;
            // The check makes repeated Start calls register the root only once. For an engine
            // class E with root C:\Sync\Docs\, the id is "E!C:\Sync\Docs\" and the trailing
            // separator is trimmed so the display name is "Docs".
            if (!VirtualFile.Helper.Registrar.IsRegistered(root))
                VirtualFile.Helper.Registrar.RegisterAsync(GetType().Name + "!" + root, root, System.IO.Path.GetFileName(root.TrimEnd(System.IO.Path.DirectorySeparatorChar)));
        }

        protected virtual void OnStateChanged(StateChangeEventArgs e)
        {
            // With no subscribers the delegate is null and nothing is raised.
            stateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// This raises Error without writing to the logger, unlike LogError, and it carries no
        /// operation context.
        /// </summary>
        public void RiseError(string message, string sourcePath = null, string targetPath = null, Exception ex = null)
        {
            OnError(new EngineErrorEventArgs { Message = message, SourcePath = sourcePath, TargetPath = targetPath, Exception = ex });
        }

        protected virtual void OnError(EngineErrorEventArgs e)
        {
            errorHandle?.Invoke(this, e);
        }

        public virtual void LogError(string message, string sourcePath = null, string targetPath = null, Exception ex = null, VirtualFile.Interface.OperationContext.IOperationContext operationContext = null)
        {
            // The logger is called before the event, so an exception from the logger means
            // subscribers never see the error.
            logger.LogError(message, sourcePath, targetPath, ex, operationContext);
            OnError(new EngineErrorEventArgs { Message = message, SourcePath = sourcePath, TargetPath = targetPath, Exception = ex, OperationContext = operationContext });
        }

        protected virtual void OnMessage(EngineMessageEventArgs e)
        {
            messageHandle?.Invoke(this, e);
        }

        public virtual void LogMessage(string message, string sourcePath = null, string targetPath = null, VirtualFile.Interface.OperationContext.IOperationContext operationContext = null)
        {
            logger.LogMessage(message, sourcePath, targetPath, operationContext);
            OnMessage(new EngineMessageEventArgs { Message = message, SourcePath = sourcePath, TargetPath = targetPath, OperationContext = operationContext });
        }

        public VirtualFile.Windows.FullSync.ExternalDataManager ExternalDataManager(string userFileSystemPath, VirtualFile.Interface.ILogger logger = null)
        {

            return null;
        }

        #region Dispose

        protected virtual void Dispose(bool disposing)
        {
            if (!isDispose)
            {
                // The engine is stopped only on an explicit dispose while Running. In Starting,
                // Stopping or Stopped, disposal only marks the engine as disposed.
                if (disposing && State == EngineState.Running)
                {
                    Stop();
                }

                // The flag is set on every path through this method, so any later Dispose call
                // does nothing.
                isDispose = true;
            }
        }

        public virtual void Dispose()
        {
            Dispose(true);
        }
        #endregion
        #region EventArgs

        public class StateChangeEventArgs : EventArgs
        {
            /// <summary>
            /// Предыдущее состояние файловой системы
            /// </summary>
            public EngineState OldState;
            /// <summary>
            /// Новое состояние файловой системы
            /// </summary>
            public EngineState NewState;
        }

        #endregion
    }

    /// <summary>
    /// Message defaults to an empty string. Exception, the paths and the context stay null unless
    /// the caller passes them, for example RiseError called with no ex.
    /// </summary>
    public class EngineErrorEventArgs : EventArgs
    {
        public Exception Exception;
        public string Message = "";
        public string SourcePath;
        public string TargetPath;
        public VirtualFile.Interface.OperationContext.IOperationContext OperationContext;
    }

    public class EngineMessageEventArgs : EventArgs
    {
        /// <summary>
        /// As with the error args, Message starts as an empty string and the other fields may be
        /// null.
        /// </summary>
        public string Message = "";
        public string SourcePath;
        public string TargetPath;
        public VirtualFile.Interface.OperationContext.IOperationContext OperationContext;
    }
}
