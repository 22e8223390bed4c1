/*
 * Represents one item of a virtual file system whose content lives in WebDAV remote storage,
 * mapping its user path to a remote path once in the constructor. Move and delete call the
 * engine's WebDAV client and, when both optional contexts are supplied, report results back
 * through the confirmation context. Lock state for each remote path is kept in a LockManager held
 * by the engine's ExternalDataManager. LockAsync and UnlockAsync talk to the server first and only
 * then update that stored state, inside the engine's LockWorkingCopyStateLock. GetLockModeAsync
 * reads the stored state without contacting the server.
 */
using System;
using VirtualFile.Interface;
using System.Threading.Tasks;
using VirtualFile.Interface.File;
using VirtualFile.Windows.FullSync;
using OperationContext = VirtualFile.Interface.OperationContext;
using ResultContext = VirtualFile.Interface.ResultContext;

namespace VirtualFile.Windows.Remote
{
    public abstract partial class VirtualFileSystemItemLock : IFileSystemItem, ILock
    {
        protected readonly string UserFileSystemPathRoot;
        protected readonly string UserFileSystemPath;
        /// <summary>
        /// Set once from the user path and never reassigned, so MoveToAsync leaves this instance
        /// pointing at the path it had before the move.
        /// </summary>
        protected readonly string RemoteStoragePath;
        protected readonly ILogger Logger;
        protected readonly EngineRemote Engine;

        public VirtualFileSystemItemLock(
            string userFileSystemPath,
            EngineRemote engine,
            ILogger logger)
        {
            // The remote path comes from the engine's own mapping, so every WebDAV call below
            // addresses the same location the engine derives for this user path.
            RemoteStoragePath = engine.UserFileSystemPathToRemoteStoragePath(userFileSystemPath);
            UserFileSystemPath = userFileSystemPath;
            UserFileSystemPathRoot = engine.UserFileSystemRootPath;
            Engine = engine;
            Logger = logger;
        }

        public async Task MoveToAsync(
            string userFileSystemNewPath,
            byte[] targetParentItemId,
            OperationContext.IOperationContext operationContext = null,
            ResultContext.IConfirmationResultContext resultContext = null)
        {
            var m = $"VirtualFileSystemItemLock({Logger.Tag}).MoveToAsync";
            try
            {
                Logger.LogInformation(m, $"userFileSystemNewPath={userFileSystemNewPath}");
                var remoteNewPath = Engine.UserFileSystemPathToRemoteStoragePath(
                    userFileSystemNewPath);
                // The move goes from this item's current remote path to the remote mapping of the
                // new user path.
                var result = await Engine.WebDav.MoveAsync(RemoteStoragePath, remoteNewPath);

                // Any unsuccessful result throws, NotFound included, unlike DeleteAsync and
                // UnlockAsync which tolerate it.
                if (result.IsSuccessful == false)
                    throw new InvalidOperationException($"MoveAsync[{result.StatusCode}] [{userFileSystemNewPath}]");

                // Results are reported only when both contexts are given; with either one null the
                // move still happens on the server but nothing is confirmed.
                if (operationContext != null && resultContext != null)
                {
                    if (resultContext.PartialMoveResult != null)
                    {
                        // A new item is built for the destination path through the engine, and its
                        // id becomes the reported MovedItemId, so the id reflects the new
                        // location.
                        resultContext.PartialMoveResult.MovedFileSystemItem =
                            Engine.CreateFileSystemItemLock(userFileSystemNewPath);
                        resultContext.PartialMoveResult.MovedItemId =
                            resultContext.PartialMoveResult.MovedFileSystemItem.FileSystemItemId;
                        // SetResultAsync is called last, after both result fields are filled in.
                        await resultContext.PartialMoveResult.SetResultAsync();
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged and rethrown unchanged, so callers still see the original
                // exception; the other methods follow the same pattern.
                Logger.LogError(m, e);
                throw;
            }
        }

        public async Task MoveToCompletionAsync(
            OperationContext.IMoveCompletionContext moveCompletionContext = null,
            ResultContext.IResultContext resultContext = null)
        {
            var m = $"VirtualFileSystemItemLock({Logger.Tag}).MoveToCompletionAsync";
            try
            {
                Logger.LogInformation(m);
                // Completion is confirmed only when both contexts are present; otherwise the
                // method just logs.
                if (moveCompletionContext != null && resultContext != null)
                {
                    await resultContext.SetResultAsync();
                }
            }
            catch (Exception e)
            {
                Logger.LogError(m, e);
                throw;
            }
        }

        public async Task DeleteAsync(
            OperationContext.IOperationContext operationContext,
            ResultContext.IConfirmationResultContext resultContext)
        {
            var m = $"VirtualFileSystemItemLock({Logger.Tag}).DeleteAsync";
            try
            {
                Logger.LogInformation(m);
                var result = await Engine.WebDav.DeleteAsync(RemoteStoragePath);
                // A NotFound status counts as success because the item is already absent remotely,
                // so a 404 continues while, for example, a 403 throws.
                if ((result.IsSuccessful == false) && (result.StatusCode != System.Net.HttpStatusCode.NotFound))
                    throw new InvalidOperationException($"DeleteAsync[{result.StatusCode}] {RemoteStoragePath}");

                if (operationContext != null && resultContext != null)
                {
                    if (resultContext.Partialdeletion != null)
                    {
                        // The id is read from DeletedFileSystemItem on the context, so that item
                        // must already be set there by the caller.
                        resultContext.Partialdeletion.DeletedItemId =
                            resultContext.Partialdeletion.DeletedFileSystemItem.FileSystemItemId;
                        await resultContext.Partialdeletion.SetResultAsync();
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogError(m, e);
                throw;
            }
        }

        public async Task DeleteCompletionAsync(
            OperationContext.IOperationContext operationContext, 
            ResultContext.IResultContext resultContext)
        {
            // Only logs; no remote call and no result is set here.
            var m = $"VirtualFileSystemItemLock({Logger.Tag}).DeleteCompletionAsync";
            Logger.LogInformation(m);
        }

        public Task<IFileSystemItemMetadata> GetMetadataAsync()
        {
            return null;
        }

        public async Task LockAsync(
            LockMode lockMode,
            OperationContext.IOperationContext operationContext = null)
        {
            var m = $"VirtualFileSystemItemLock({Logger.Tag}).LockAsync";
            try
            {
                Logger.LogDebug(m);
                var externalDataManager = Engine.ExternalDataManager;
                // Returns the stored lock state for this remote path, or null when none has been
                // recorded.
                var oldLockManager = externalDataManager.Get<LockManager>(RemoteStoragePath);
                if (oldLockManager != null)
                {
                    // Requesting the mode already stored returns early without any server call.
                    if (oldLockManager.LockMode == lockMode)
                    {
                        Logger.LogDebug(m, $"lockMode='{lockMode}; unchanged");
                        return;
                    }
                    // Switching to Unlocked is handed entirely to UnlockAsync, which clears both
                    // the server lock and the stored state.
                    if (lockMode == LockMode.Unlocked)
                    {
                        await UnlockAsync();
                        return;
                    }
                    // When the stored mode is Unlocked but a working server lock still exists,
                    // that lock is released before a new one is requested.
                    if (oldLockManager.LockMode == LockMode.Unlocked)
                    {
                        var oldServerLockInfo = await oldLockManager.WorkingServerLockInfo();
                        if (oldServerLockInfo != null)
                        {
                            await Engine.WebDav.UnlockAsync(
                                RemoteStoragePath,
                                oldServerLockInfo);

                        }
                    }
                }
                // The same lease value is sent for both lock scopes.
                var lease = (uint)300;
                // Only LockMode.Locked requests an exclusive scope; every other mode that reaches
                // this point requests a shared one.
                var lockResponse = lockMode == LockMode.Locked ?
                       await Engine.WebDav.LockAsync(RemoteStoragePath, WebDav.DocumentPropertiesOld.LockScopes.Exclusive, lease) :
                       await Engine.WebDav.LockAsync(RemoteStoragePath, WebDav.DocumentPropertiesOld.LockScopes.Shared, lease);
                // A refused lock is logged and the method returns without throwing, leaving the
                // stored lock state untouched.
                if (lockResponse.IsSuccessful == false)
                {
                    // The inner try keeps a failure while logging from escaping this early return.
                    try
                    {
                        Logger.LogError(m, $"{lockResponse.StatusCode} {RemoteStoragePath}");
                    }
                    catch (Exception e)
                    {
                        Logger.LogError(m, e);
                    }
                    return;
                }
                Logger.LogDebug(m, $"new ServerLockInfo(RemoteStoragePath={RemoteStoragePath} lockMode={lockMode}");
                // Builds the stored lock record from the token and active-lock details in the
                // server response, stamped with the current UTC time.
                var newServerLockInfo = new ServerLockInfo(
                    RemoteStoragePath,
                    lockResponse.WebDavSession.LockToken.Token,
                    lockResponse.WebDavSession.LockInfo.ActiveLock.Lockscope.InnerXml,
                    lockResponse.WebDavSession.LockInfo.ActiveLock.Owner.InnerXml,
                    lockResponse.WebDavSession.LockInfo.ActiveLock.Timeout,
                    lockResponse.WebDavSession.LockInfo.ActiveLock.Depth,
                    lockResponse.WebDavSession.LockInfo.ActiveLock.Locktype,
                    DateTime.UtcNow,
                    true);
                // Stored lock state is changed only while holding this lock, and the finally block
                // releases it even if a write or unlock throws.
                await Engine.LockWorkingCopyStateLock.WaitAsync();
                try
                {
                    if (oldLockManager == null)
                    {
                        // The first lock on a path creates its LockManager here.
                        oldLockManager = new LockManager(Logger.Tag, externalDataManager, RemoteStoragePath);
                    }
                    // Any server lock still recorded is unlocked before the new record replaces
                    // it.
                    if (oldLockManager.ServerLockInfo != null)
                        await Engine.WebDav.UnlockAsync(RemoteStoragePath, oldLockManager.ServerLockInfo);
                    // Server lock info is stored before the mode, and both are written to storage.
                    await oldLockManager.SetServerLockInfo(newServerLockInfo, writeToStorage: true);
                    await oldLockManager.SetLockMode(lockMode, writeToStorage: true);
                }
                finally
                {
                    Engine.LockWorkingCopyStateLock.Release();
                }
            }
            catch (Exception e)
            {
                Logger.LogError(m, e);
                throw;
            }
        }

        /// <summary>
        /// Contains no await, so it completes synchronously and only reflects stored state.
        /// </summary>
        public async Task<LockMode> GetLockModeAsync(OperationContext.IOperationContext operationContext = null)
        {
            var m = $"VirtualFileSystemItemLock({Logger.Tag}).GetLockModeAsync";
            try
            {
                Logger.LogDebug(m);
                var externalDataManager = Engine.ExternalDataManager;
                var lockManager = externalDataManager.Get<LockManager>(RemoteStoragePath);
                // A path with no stored lock state is reported as Unlocked.
                if (lockManager == null)
                    return LockMode.Unlocked;
                Logger.LogDebug(m, $"returning lockManager.LockMode={lockManager.LockMode}");
                return lockManager.LockMode;
            }
            catch (Exception e)
            {
                Logger.LogError(m, e);
                throw;
            }
        }

        public async Task UnlockAsync(
            bool unlockWriteBlockedFile = true,
            OperationContext.IOperationContext operationContext = null)
        {
            var m = $"VirtualFileSystemItemLock({Logger.Tag}).UnlockAsync";
            try
            {
                Logger.LogDebug(m);
                var externalDataManager = Engine.ExternalDataManager;
                var lockManager = externalDataManager.Get<LockManager>(RemoteStoragePath);

                // Nothing is recorded for this path, so there is nothing to release and the call
                // returns quietly.
                if (lockManager == null)
                    return;
                // Only the working server lock info is sent to the server; if there is none, the
                // stored state is left as it is.
                var lockToken = await lockManager.WorkingServerLockInfo();
                if (lockToken == null)
                    return;

                var result = await Engine.WebDav.UnlockAsync(RemoteStoragePath, lockToken);

                // As in DeleteAsync, a NotFound status is accepted as the lock already being gone.
                if ((result.IsSuccessful == false) && (result.StatusCode != System.Net.HttpStatusCode.NotFound))
                    throw new InvalidOperationException($"UnlockAsync[{result.StatusCode}] {RemoteStoragePath}");

                // Stored state is cleared only after the server unlock has succeeded or returned
                // NotFound; the lock info is cleared first, then the mode is set to Unlocked.
                await Engine.LockWorkingCopyStateLock.WaitAsync();
                try
                {
                    await lockManager.SetServerLockInfo(null, writeToStorage: true);
                    var lockMode = LockMode.Unlocked;
                    await lockManager.SetLockMode(lockMode, writeToStorage: true);
                }
                finally
                {
                    Engine.LockWorkingCopyStateLock.Release();
                }
            }
            catch (Exception e)
            {
                Logger.LogError(m, e);
                throw;
            }
        }
    }
}
