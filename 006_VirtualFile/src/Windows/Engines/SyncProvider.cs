/*
 * Connects a local folder to the Windows Cloud Files API as a sync root and answers the callbacks
 * the OS raises for it: folder listing, data fetch and validation, delete, dehydration, open,
 * close and rename. Each callback arrives on an `in` overload that copies its two structs and
 * queues the work with Task.Run, so the native call returns at once. A by-value async overload of
 * the same name then builds the full path and item metadata, calls the engine, and answers through
 * result or operation contexts. Start must run before callbacks arrive, and Stop ends the
 * connection Start made.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading.Tasks;
using Vanara.PInvoke;
using VirtualFile.Windows.Context;
using VirtualFile.Windows.FileSystem;
using VirtualFile.Interface;
using VirtualFile.Interface.File;
using VirtualFile.Windows.Remote;
using VirtualFile.Windows.Engines;
using VirtualFile.Windows.Placeholder;

namespace VirtualFile.Windows.Engines
{
    /// <summary>
    /// One instance serves one sync root path. The engine and logger are shared by every handler,
    /// and the connection key lives from Start until Stop.
    /// </summary>
    internal class SyncProvider
    {
        /// <summary>
        /// Backend that every handler calls to list folders, read file ranges, delete, move, filter
        /// operations, manage locks and log errors.
        /// </summary>
        private readonly Engine engine;
        private readonly ILogger logger;
        /// <summary>
        /// Local folder registered as the sync root. It is passed unchanged to CfConnectSyncRoot.
        /// </summary>
        private readonly string SyncRootPath;
        /// <summary>
        /// Filled by CfConnectSyncRoot. A null Handle is how Stop tells that no connection is open.
        /// </summary>
        private CldApi.CF_CONNECTION_KEY contentKey;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal SyncProvider(Engine engine, string path, ILogger logger)
        {
            this.engine = engine;
            this.logger = logger;
            SyncRootPath = path;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Start()
        {
            ConnectSyncRootTransferCallbacks();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Stop()
        {
            if (contentKey.Handle != null)
            {
                CldApi.CfDisconnectSyncRoot(contentKey);
                contentKey.Handle = null;
            }
        }

        /// <summary>
        /// Kept in a field rather than a local, so the delegates handed to native code stay
        /// referenced for as long as the connection can call them.
        /// </summary>
        private CldApi.CF_CALLBACK_REGISTRATION[] callbackTable;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConnectSyncRootTransferCallbacks()
        {
            // Each entry pairs one callback type with the `in` overload of its handler. The
            // closing END entry terminates the table for the native API.
            callbackTable = new CldApi.CF_CALLBACK_REGISTRATION[]
            {
                new CldApi.CF_CALLBACK_REGISTRATION
                {
                    Type = CldApi.CF_CALLBACK_TYPE.CF_CALLBACK_TYPE_FETCH_PLACEHOLDERS,
                    Callback = OnFetchPlaceholders
                },
                new CldApi.CF_CALLBACK_REGISTRATION
                {
                    Type = CldApi.CF_CALLBACK_TYPE.CF_CALLBACK_TYPE_CANCEL_FETCH_PLACEHOLDERS,
                    Callback = OnCancelFetchPlaceholders
                },
                new CldApi.CF_CALLBACK_REGISTRATION
                {
                    Type = CldApi.CF_CALLBACK_TYPE.CF_CALLBACK_TYPE_FETCH_DATA,
                    Callback = OnFetchData
                },
                new CldApi.CF_CALLBACK_REGISTRATION
                {
                    Type = CldApi.CF_CALLBACK_TYPE.CF_CALLBACK_TYPE_CANCEL_FETCH_DATA,
                    Callback = OnCancelFetchData
                },
                new CldApi.CF_CALLBACK_REGISTRATION
                {
                    Type = CldApi.CF_CALLBACK_TYPE.CF_CALLBACK_TYPE_VALIDATE_DATA,
                    Callback = OnValidateData
                },
                new CldApi.CF_CALLBACK_REGISTRATION
                {
                    Type = CldApi.CF_CALLBACK_TYPE.CF_CALLBACK_TYPE_NOTIFY_DELETE,
                    Callback = OnNotifyDelete
                },
                new CldApi.CF_CALLBACK_REGISTRATION
                {
                    Type = CldApi.CF_CALLBACK_TYPE.CF_CALLBACK_TYPE_NOTIFY_DELETE_COMPLETION,
                    Callback = OnNotifyDeleteCompletion
                },
                new CldApi.CF_CALLBACK_REGISTRATION
                {
                    Type = CldApi.CF_CALLBACK_TYPE.CF_CALLBACK_TYPE_NOTIFY_DEHYDRATE,
                    Callback = OnNotifyDehydrate
                },
                new CldApi.CF_CALLBACK_REGISTRATION
                {
                    Type = CldApi.CF_CALLBACK_TYPE.CF_CALLBACK_TYPE_NOTIFY_DEHYDRATE_COMPLETION,
                    Callback = OnNotifyDehydrateCompletion
                },
                new CldApi.CF_CALLBACK_REGISTRATION
                {
                    Type = CldApi.CF_CALLBACK_TYPE.CF_CALLBACK_TYPE_NOTIFY_FILE_OPEN_COMPLETION,
                    Callback = OnNotifyFileOpenCompletion
                },
                new CldApi.CF_CALLBACK_REGISTRATION
                {
                    Type = CldApi.CF_CALLBACK_TYPE.CF_CALLBACK_TYPE_NOTIFY_FILE_CLOSE_COMPLETION,
                    Callback = OnNotifyFileCloseCompletion
                },
                new CldApi.CF_CALLBACK_REGISTRATION
                {
                    Type = CldApi.CF_CALLBACK_TYPE.CF_CALLBACK_TYPE_NOTIFY_RENAME,
                    Callback = OnNotifyRename
                },
                new CldApi.CF_CALLBACK_REGISTRATION
                {
                    Type = CldApi.CF_CALLBACK_TYPE.CF_CALLBACK_TYPE_NOTIFY_RENAME_COMPLETION,
                    Callback = OnNotifyRenameCompletion
                },
                CldApi.CF_CALLBACK_REGISTRATION.CF_CALLBACK_REGISTRATION_END
            };

            /*
             * Create a new SyncRoot connection.
            */

            CldApi.CF_CONNECT_FLAGS connectionFlags =
                CldApi.CF_CONNECT_FLAGS.CF_CONNECT_FLAG_NONE |
                CldApi.CF_CONNECT_FLAGS.CF_CONNECT_FLAG_REQUIRE_PROCESS_INFO |
                CldApi.CF_CONNECT_FLAGS.CF_CONNECT_FLAG_REQUIRE_FULL_FILE_PATH;
            // The connect flags ask the OS to include process information and the full file path
            // in each callback. The IntPtr is passed through as the connection's callback context.
            // The returned HRESULT is only written to debug output, so a failed connect raises no
            // exception here and leaves contentKey at its default.
            HRESULT result = CldApi.CfConnectSyncRoot(
                SyncRootPath,
                callbackTable,
                new IntPtr(526565),
                connectionFlags,
                out contentKey);

            Debug.WriteLine($"ConnectSyncRootTransferCallbacks: כ— The cloud sync: {SyncRootPath} has been connected with {result}.");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetFullPath(string fileName, string parentPath)
        {
            // The volume ("C:") and the path on it ("\dir\file") as one path.
            return (parentPath ?? string.Empty) + (fileName ?? string.Empty);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static FileMetadataInfo CreateFileSystemItemMetadata(CldApi.CF_CALLBACK_INFO callback)
        {
            // A zero identity pointer yields an empty array, so Marshal.Copy is never called on
            // it.
            var identity = new byte[callback.FileIdentity == IntPtr.Zero ? 0 : callback.FileIdentityLength];
            if (identity.Length > 0)
                Marshal.Copy(callback.FileIdentity, identity, 0, identity.Length);
            string fullPath = GetFullPath(callback.NormalizedPath, callback.VolumeDosName);
            // If nothing exists at the path yet (or any more), Directory.Exists is false and the
            // item is treated as a file.
            var info = new FileMetadataInfo(new FileSystemItemMetadataExt
            {
                Name = Path.GetFileName(fullPath),
                FullPath = fullPath,
                FileSize = callback.FileSize,
                FileIdentity = identity,
                Attributes = Directory.Exists(fullPath) ? FileAttributes.Directory : FileAttributes.Normal
            });
            return info;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SafeRun(Action<CldApi.CF_CALLBACK_INFO, CldApi.CF_CALLBACK_PARAMETERS> func, CldApi.CF_CALLBACK_INFO CallbackInfo, CldApi.CF_CALLBACK_PARAMETERS CallbackParameters)
        {
            try
            {
                func(CallbackInfo, CallbackParameters);
            }
            catch (Exception ex)
            {
                this.logger.Error(ex.Message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnFetchPlaceholders(in CldApi.CF_CALLBACK_INFO CallbackInfo, in CldApi.CF_CALLBACK_PARAMETERS CallbackParameters)
        {
            // The `in` parameters are copied into locals because parameters passed by reference
            // cannot be captured by the lambda. With plain local arguments, the call inside
            // resolves to the by-value overload below.
            var callbackInfo = CallbackInfo;
            var callbackParameters = CallbackParameters;

            /*
             * To avoid making a User Mode Transfer call inside of another User Mode Transfer call, 
             * we create a new Thread in the case of folders...   
            */

            Task.Run(
                () =>
                    OnFetchPlaceholders(callbackInfo, callbackParameters));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void OnFetchPlaceholders(CldApi.CF_CALLBACK_INFO CallbackInfo, CldApi.CF_CALLBACK_PARAMETERS CallbackParameters)
        {
            string path = GetFullPath(CallbackInfo.NormalizedPath, CallbackInfo.VolumeDosName);

            /*
             * Just incase one of the bool is missed, HcResult is S_OK, but nevertheless the callback gets 
             * invoked continuously, so we need to make sure not to enlist folders more than once.
            */

            if (CreatePlaceholderMonitor.IsBeingCreated(path))
            {
                Debug.WriteLine($"OnFetchPlaceholders: Loop {path}.");

                // An empty transfer flagged DISABLE_ON_DEMAND_POPULATION tells the OS not to
                // request on-demand population of this folder again.
                CldApi.CF_OPERATION_PARAMETERS parameters = new CldApi.CF_OPERATION_PARAMETERS
                {
                    ParamSize = (uint)Marshal.SizeOf<CldApi.CF_OPERATION_PARAMETERS.TRANSFERPLACEHOLDERS_FLAGS>(),
                    TransferPlaceholders = new CldApi.CF_OPERATION_PARAMETERS.TRANSFERPLACEHOLDERS_FLAGS
                    {
                        Flags = CldApi.CF_OPERATION_TRANSFER_PLACEHOLDERS_FLAGS.CF_OPERATION_TRANSFER_PLACEHOLDERS_FLAG_DISABLE_ON_DEMAND_POPULATION,
                        PlaceholderTotalCount = -1,
                        PlaceholderCount = 0
                    }
                };

                // Only SecurityException is handled here, and it is only written to debug output.
                try
                {
                    CldApi.CfExecute(CallbackInfo, ref parameters);
                }
                catch (SecurityException ex)
                {
                    // DllNotFound in non w10
                    Debug.WriteLine($"OnFetchPlaceholders: {ex.Message}.");
                }

                // This return happens before the try below, so the finally that removes the path
                // does not run for this case.
                return;
            }

            // Created before the try so that both the catch and the finally can use it.
            var context = new FolderListingResultContext(CallbackInfo, engine);

            try
            {
                FileMetadataInfo fileSystemItemMetadata = CreateFileSystemItemMetadata(CallbackInfo);

                IFileSystemItem fileSystemItem = null;

                this.logger.Info($"listing: {path}");

                // The branch follows the type carried by the metadata, which comes from the
                // Directory.Exists test in CreateFileSystemItemMetadata. The engine lists either
                // kind of item.
                if (fileSystemItemMetadata.type == FileSystemItemType.Folder)
                {
                    FolderMetadataInfo folderMetadata = new FolderMetadataInfo(fileSystemItemMetadata);

                    fileSystemItem = new FolderItem(folderMetadata);

                    this.logger.Info($"listing folder: {path}");
                }
                else
                {
                    FileMetadataInfo fileMetadata = new FileMetadataInfo(fileSystemItemMetadata);

                    fileSystemItem = new FileItem(fileMetadata);

                    this.logger.Info($"listing file: {path}");
                }

                IList<IFileSystemItem> listing = await this.engine.ListAsync(fileSystemItem);

                // The path is added only after ListAsync succeeded. If ListAsync throws, the
                // finally still calls Remove for a path that was never added.
                context.Add(path);

                Debug.WriteLine($"OnFetchPlaceholders: The CFSDK requesting files within {path}...");

                // The children go back in batches (ReturnChildren), the last one marking the folder
                // populated.
                context.ReturnChildren(listing.Select(item => item.Meta).ToArray(), listing.Count);
            }
            catch (Exception ex)
            {
                engine.LogError(ex.Message, path, null, ex);
                Debug.WriteLine($"OnFetchPlaceholders: Loop {path}.");

                // An exception whose HResult is 0 only clears the context. Any other HResult is
                // reinterpreted as an NTStatus and sent as the CompletionStatus of an empty
                // transfer, so the OS receives the listing failure instead of waiting.
                if (ex.HResult == 0)
                {
                    context.Clear();
                }
                else
                {
                    Debug.WriteLine($"OnFetchPlaceholders: {ex.Message}.");

                    CldApi.CF_OPERATION_PARAMETERS paramAckFetchFailed = new CldApi.CF_OPERATION_PARAMETERS
                    {
                        ParamSize = (uint)Marshal.SizeOf<CldApi.CF_OPERATION_PARAMETERS.TRANSFERPLACEHOLDERS_FLAGS>(),
                        TransferPlaceholders = new CldApi.CF_OPERATION_PARAMETERS.TRANSFERPLACEHOLDERS_FLAGS
                        {
                            Flags = CldApi.CF_OPERATION_TRANSFER_PLACEHOLDERS_FLAGS.CF_OPERATION_TRANSFER_PLACEHOLDERS_FLAG_NONE,
                            CompletionStatus = (NTStatus)ex.HResult,
                            PlaceholderTotalCount = -1,
                            PlaceholderCount = 0
                        }
                    };

                    try
                    {
                        CldApi.CfExecute(CallbackInfo, ref paramAckFetchFailed);
                    }
                    catch (SecurityException ex2)
                    {
                        // DllNotFound in non win10

                        Debug.WriteLine($"OnFetchPlaceholders: {ex2.Message}.");
                    }
                }
            }
            finally
            {
                Debug.WriteLine($"OnFetchPlaceholders: X Loop {path}.");

                // Runs on success and on failure alike, so the path never stays recorded after
                // this handler ends.
                context.Remove(path);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCancelFetchPlaceholders(in CldApi.CF_CALLBACK_INFO CallbackInfo, in CldApi.CF_CALLBACK_PARAMETERS CallbackParameters)
        {
            // Same copy-and-queue pattern as the listing callback.
            var callbackInfo = CallbackInfo;
            var callbackParameters = CallbackParameters;
            Task.Run(
                () =>
                    OnCancelFetchPlaceholders(callbackInfo, callbackParameters));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void OnCancelFetchPlaceholders(CldApi.CF_CALLBACK_INFO CallbackInfo, CldApi.CF_CALLBACK_PARAMETERS CallbackParameters)
        {
            string path = GetFullPath(CallbackInfo.NormalizedPath, CallbackInfo.VolumeDosName);
            try
            {
                // The listing is no longer waited for.
                ResultContext.EndTransfer(path);
            }
            catch(Exception ex)
            {
                this.logger.Error(ex.Message);
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnFetchData(in CldApi.CF_CALLBACK_INFO CallbackInfo, in CldApi.CF_CALLBACK_PARAMETERS CallbackParameters)
        {
            var callbackInfo = CallbackInfo;
            var callbackParameters = CallbackParameters;
            Task.Run(
                () =>
                    OnFetchData(callbackInfo, callbackParameters));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void OnFetchData(CldApi.CF_CALLBACK_INFO CallbackInfo, CldApi.CF_CALLBACK_PARAMETERS CallbackParameters)
        {
            var context = new TransferDataResultContext(CallbackInfo, engine);
            string path = GetFullPath(CallbackInfo.NormalizedPath, CallbackInfo.VolumeDosName);

            try
            {
                FileMetadataInfo fileMetadata = CreateFileSystemItemMetadata(CallbackInfo);

                var operationContext = new TransferDataOperationContext(callbackInfo: CallbackInfo, callbackParameters: CallbackParameters);

                // The lock is taken on the shared set itself, the same lock the validation and
                // dehydration handlers use. Removing the entry makes the marking one-shot: only
                // the first data request after a path is marked is aborted.
                lock (SyncRootManager.NodesOutOfSync)
                {
                    if (SyncRootManager.NodesOutOfSync.Contains(path))
                    {
                        Debug.WriteLine($"OnFetchData: Aborting stale data request for {fileMetadata.FileSystemItemMetadata.FullPath}.");

                        SyncRootManager.NodesOutOfSync.Remove(path);

                        SafeRun(
                            operationContext.AbortDataRequest,
                            CallbackInfo,
                            CallbackParameters);

                        return;
                    }
                }

                var needSatisfyResult = this.engine.NeedFetchData(CallbackParameters.FetchData.RequiredFileOffset, CallbackParameters.FetchData.RequiredLength);

                IFileSystemItem fileSystemItem = new FileItem(fileMetadata);

                var fileData = this.engine.Get(fileSystemItem, CallbackParameters.FetchData.RequiredFileOffset, CallbackParameters.FetchData.RequiredLength);

                // The engine is asked for exactly RequiredFileOffset and RequiredLength. The
                // stream is disposed once its bytes have been copied into operationContext.
                using (Stream remoteStream = this.engine.getFile(fileSystemItem, CallbackParameters.FetchData.RequiredFileOffset, CallbackParameters.FetchData.RequiredLength))
                {

                    await remoteStream.CopyToAsync(operationContext)
                        .ConfigureAwait(continueOnCapturedContext: true);
                }

                context.Add(path);

                this.logger.Info($"File Transfer: {fileMetadata.FileSystemItemMetadata.FullPath}");

                // TransferData runs only after the whole range has been copied. An exception
                // during the copy goes to the catch, and nothing is transferred.
                operationContext.TransferData(context);

                // Progress example: for a 10,000-byte file and a range at offset 4,096 with length
                // 4,096, the report is 8,192 of 10,000. A later range ending at byte 10,000
                // reports completion.
                this.logger.Info($"File Transfer Has Been Committed: {fileMetadata.FileSystemItemMetadata.FullPath}");

                // Reports the bytes up to the end of the range against the file size; complete
                // once the range reaches the end of the file.
                context.ReportProgress(CallbackInfo.FileSize, CallbackParameters.FetchData.RequiredFileOffset + CallbackParameters.FetchData.RequiredLength);

                this.logger.Info($"File Progress Has Been Reported: {fileMetadata.FileSystemItemMetadata.FullPath}");
            }
            catch (Exception ex)
            {
                // The abort uses a new WindowsOperationContext because operationContext is
                // declared inside the try and is not in scope here.
                Debug.WriteLine($"OnFetchData Caught Error. {ex.Message}");

                engine.LogError(ex.Message, path, null, ex);

                // The reading process gets an error instead of waiting for data that won't come.
                new WindowsOperationContext(CallbackInfo, CallbackParameters).AbortDataRequest(CallbackInfo, CallbackParameters);
            }
            finally
            {
                // Removes the path whether the range was transferred, aborted as stale, or failed.
                context.Remove(path);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCancelFetchData(in CldApi.CF_CALLBACK_INFO CallbackInfo, in CldApi.CF_CALLBACK_PARAMETERS CallbackParameters)
        {
            // Same copy-and-queue pattern as the data fetch callback.
            var callbackInfo = CallbackInfo;
            var callbackParameters = CallbackParameters;
            Task.Run(
                () =>
                    OnCancelFetchData(callbackInfo, callbackParameters));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void OnCancelFetchData(CldApi.CF_CALLBACK_INFO CallbackInfo, CldApi.CF_CALLBACK_PARAMETERS CallbackParameters)
        {
            string path = GetFullPath(CallbackInfo.NormalizedPath, CallbackInfo.VolumeDosName);

            try
            {
                // If building the metadata throws, EndTransfer is not reached.
                FileMetadataInfo fileSystemItemMetadata = CreateFileSystemItemMetadata(CallbackInfo);
                // The data is no longer waited for.
                ResultContext.EndTransfer(path);
            }
            catch (COMException ex)
            {
                if (ex.HResult == 0)
                {
                    Debug.WriteLine($"OnCancelFetchData: Cancelling hydration of the {path} file...");
                }
                else
                {
                    Debug.WriteLine($"OnCancelFetchData: {ex.Message}.");
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnValidateData(in CldApi.CF_CALLBACK_INFO CallbackInfo, in CldApi.CF_CALLBACK_PARAMETERS CallbackParameters)
        {
            // Native entry point for a validation request. The range is carried in
            // CallbackParameters.ValidateData.
            var callbackInfo = CallbackInfo;
            var callbackParameters = CallbackParameters;
            Task.Run(
                () =>
                    OnValidateData(callbackInfo, callbackParameters));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void OnValidateData(CldApi.CF_CALLBACK_INFO CallbackInfo, CldApi.CF_CALLBACK_PARAMETERS CallbackParameters)
        {
            var context = new ValidateDataResultContext(CallbackInfo, engine);
            string path = GetFullPath(CallbackInfo.NormalizedPath, CallbackInfo.VolumeDosName);

            try
            {
                FileMetadataInfo fileMetadata = CreateFileSystemItemMetadata(CallbackInfo);

                var operationContext = new ValidateDataOperationContext(callbackInfo: CallbackInfo, callbackParameters: CallbackParameters);

                // The same one-shot consumption of the stale marking as in OnFetchData.
                lock (SyncRootManager.NodesOutOfSync)
                {
                    if (SyncRootManager.NodesOutOfSync.Contains(path))
                    {
                        Debug.WriteLine($"OnValidateData: Aborting stale data request for {fileMetadata.FileSystemItemMetadata.FullPath}.");

                        SyncRootManager.NodesOutOfSync.Remove(path);

                        SafeRun(
                            operationContext.AbortDataRequest,
                            CallbackInfo,
                            CallbackParameters);

                        return;
                    }
                }

                var needSatisfyResult = this.engine.NeedFetchData(CallbackParameters.ValidateData.RequiredFileOffset, CallbackParameters.ValidateData.RequiredLength);
                
                IFileSystemItem fileSystemItem = new FileItem(fileMetadata);

                // Unlike the fetch handler, this Get call passes offset 0 and length 0; only
                // getFile below uses the requested range.
                var fileData = this.engine.Get(fileSystemItem, 0, 0);

                using (Stream remoteStream = this.engine.getFile(fileSystemItem, CallbackParameters.ValidateData.RequiredFileOffset, CallbackParameters.ValidateData.RequiredLength))
                {
                    await remoteStream.CopyToAsync(operationContext)
                        .ConfigureAwait(continueOnCapturedContext: true);
                }
                context.Add(path);

                // Validation example: with a RequiredLength of 8,192, an operation stream Length
                // of 8,192 validates the range, while a Length of 5,000 reports it invalid.
                this.logger.Info($"File Validation: {fileMetadata.FileSystemItemMetadata.FullPath}");

                // Valid when the remote storage holds the whole range.
                context.ReturnValidationResult(CallbackParameters.ValidateData.RequiredFileOffset, CallbackParameters.ValidateData.RequiredLength,
                    ((Stream)operationContext).Length == CallbackParameters.ValidateData.RequiredLength);
                
                this.logger.Info($"File Data Has Been Committed: {fileMetadata.FileSystemItemMetadata.FullPath}");

                this.logger.Info($"File Progress Has Been Reported At 100%: {fileMetadata.FileSystemItemMetadata.FullPath}");
            }
            catch (Exception ex)
            {
                // Any failure reports the whole range as invalid first; the HResult then only
                // selects the debug message.
                context.ReturnValidationResult(CallbackParameters.ValidateData.RequiredFileOffset, CallbackParameters.ValidateData.RequiredLength, false);
                if (ex.HResult == 0)
                {
                    Debug.WriteLine($"OnValidateData: Cancelling hydration of the {path} file...");
                }
                else
                {
                    Debug.WriteLine($"OnValidateData: {ex.Message}.");
                }
            }
            finally
            {
                // Removes the path on every outcome, including the stale abort that returns inside
                // the try.
                context.Remove(path);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnNotifyDelete(in CldApi.CF_CALLBACK_INFO CallbackInfo, in CldApi.CF_CALLBACK_PARAMETERS CallbackParameters)
        {
            // Same copy-and-queue pattern as the other callbacks.
            var callbackInfo = CallbackInfo;
            var callbackParameters = CallbackParameters;
            Task.Run(
                () =>
                    OnNotifyDelete(callbackInfo, callbackParameters));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void OnNotifyDelete(CldApi.CF_CALLBACK_INFO CallbackInfo, CldApi.CF_CALLBACK_PARAMETERS CallbackParameters)
        {
            string path = GetFullPath(CallbackInfo.NormalizedPath, CallbackInfo.VolumeDosName);

            // Created before the try so the catch can still report a status through it.
            var context = new DeleteConfirmationResultContext(CallbackInfo, engine);

            try
            {
                FileMetadataInfo fileMetadata = CreateFileSystemItemMetadata(CallbackInfo);

                var operationContext = new WindowsOperationContext(callbackInfo: CallbackInfo, callbackParameters: CallbackParameters);

                var clientNotification = new ClientNotificationsWindows(operationContext);

                // The item is a folder when IS_DIRECTORY is among the flags.
                var itemType = CallbackParameters.Delete.Flags.HasFlag(CldApi.CF_CALLBACK_DELETE_FLAGS.CF_CALLBACK_DELETE_FLAG_IS_DIRECTORY) ? FileSystemItemType.Folder : FileSystemItemType.File;

                IFileSystemItem fileSystemItem = null;

                if (itemType == FileSystemItemType.Folder)
                {
                    FolderMetadataInfo folderMetadata = new FolderMetadataInfo(fileMetadata);

                    fileSystemItem = new FolderItem(folderMetadata);
                }
                else
                {
                    FileMetadataInfo fileMetadata2 = new FileMetadataInfo(fileMetadata);

                    fileSystemItem = new FileItem(fileMetadata2);

                }

                // A delete the settings forbid is refused in the acknowledgement.
                if (await this.engine.FilterAsync(OperationType.Delete, path))
                {
                    context.ReportStatus("Delete is not permitted.", (uint)UnityWrapper.NtStatus.STATUS_ACCESS_DENIED);
                    return;
                }

                // The remote delete is awaited inside the try, so its failures are logged and
                // refused here rather than escaping.
                await this.engine.DeleteAsync(fileSystemItem);

                // Reached only when the filter allowed the delete and DeleteAsync returned without
                // throwing.
                context.ReturnConfirmationResult();
            }
            catch (Exception ex)
            {
                this.engine.LogError(ex.Message, path, null, ex);

                Debug.WriteLine($">>>>>OnNotifyDelete: {ex.Message}");

                context.ReportStatus(ex.Message, (uint)UnityWrapper.NtStatus.STATUS_UNSUCCESSFUL);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnNotifyDeleteCompletion(in CldApi.CF_CALLBACK_INFO CallbackInfo, in CldApi.CF_CALLBACK_PARAMETERS CallbackParameters)
        {
            var callbackInfo = CallbackInfo;
            var callbackParameters = CallbackParameters;
            Task.Run(
                () =>
                    OnNotifyDeleteCompletion(callbackInfo, callbackParameters));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void OnNotifyDeleteCompletion(CldApi.CF_CALLBACK_INFO CallbackInfo, CldApi.CF_CALLBACK_PARAMETERS CallbackParameters)
        {
            string path = GetFullPath(CallbackInfo.NormalizedPath, CallbackInfo.VolumeDosName);
            var context = new WindowsOperationContext();

            try
            {
                FileMetadataInfo fileSystemItemMetadata = CreateFileSystemItemMetadata(CallbackInfo);

                var operationContext = new WindowsOperationContext(callbackInfo: CallbackInfo, callbackParameters: CallbackParameters);

                var clientNotification = new ClientNotificationsWindows(operationContext);

                // Same folder test as in OnNotifyDelete.
                var itemType = CallbackParameters.Delete.Flags.HasFlag(CldApi.CF_CALLBACK_DELETE_FLAGS.CF_CALLBACK_DELETE_FLAG_IS_DIRECTORY) ? FileSystemItemType.Folder : FileSystemItemType.File;

                IFileSystemItem fileSystemItem = null;

                if (itemType == FileSystemItemType.Folder)
                {
                    FolderMetadataInfo folderMetadata = new FolderMetadataInfo(fileSystemItemMetadata);

                    fileSystemItem = new FolderItem(folderMetadata);
                }
                else
                {
                    FileMetadataInfo fileMetadata = new FileMetadataInfo(fileSystemItemMetadata);

                    fileSystemItem = new FileItem(fileMetadata);
                }

                context.Remove(path);
            }
            catch (Exception ex)
            {
                this.logger.Error(ex.StackTrace);
                Debug.WriteLine($"OnNotifyDeleteCompletion: {ex.Message}");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnNotifyDehydrate(in CldApi.CF_CALLBACK_INFO CallbackInfo, in CldApi.CF_CALLBACK_PARAMETERS CallbackParameters)
        {
            var callbackInfo = CallbackInfo;
            var callbackParameters = CallbackParameters;
            Task.Run(
                () =>
                    OnNotifyDehydrate(callbackInfo, callbackParameters));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void OnNotifyDehydrate(CldApi.CF_CALLBACK_INFO CallbackInfo, CldApi.CF_CALLBACK_PARAMETERS CallbackParameters)
        {
            string path = GetFullPath(CallbackInfo.NormalizedPath, CallbackInfo.VolumeDosName);
            var context = new PlaceholderDehydrationContext();

            try
            {
                FileMetadataInfo fileMetadata = CreateFileSystemItemMetadata(CallbackInfo);
                var updateOperationContext = new UpdateOperationContext(callbackInfo: CallbackInfo, callbackParameters: CallbackParameters);

                // The same lock and one-shot consumption as the data handlers, but here a stale
                // marking cancels the dehydration rather than aborting a data request.
                lock(SyncRootManager.NodesOutOfSync)
                {
                    if (SyncRootManager.NodesOutOfSync.Contains(path))
                    {
                        SyncRootManager.NodesOutOfSync.Remove(path);

                        updateOperationContext.EventCancelled();

                        return;
                    }
                }

                // The path is recorded before the async open. A failure while opening goes to the
                // catch, and the finally still removes the path.
                context.Add(path);
                await context.OpenSourceForReadAsync(
                    filePath: fileMetadata.FileSystemItemMetadata.FullPath,
                    fileSize: fileMetadata.FileSystemItemMetadata.Size); //NOTE: Win10=4096
                
                this.logger.Info($"OnNotifyDehydrate: Updating {fileMetadata.FileSystemItemMetadata.FullPath}");

                updateOperationContext.UpdateFile(fileMetadata.FileSystemItemMetadata.Size);
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"OnNotifyDehydrate: cancelling hydration of {path} file...");
                this.engine.LogError(ex.Message, path, null, ex);
                // A new context is used because updateOperationContext is declared inside the try.
                new UpdateOperationContext(CallbackInfo, CallbackParameters).EventCancelled();
            }
            finally
            {
                context.Remove(path);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnNotifyDehydrateCompletion(in CldApi.CF_CALLBACK_INFO CallbackInfo, in CldApi.CF_CALLBACK_PARAMETERS CallbackParameters)
        {
            var callbackInfo = CallbackInfo;
            var callbackParameters = CallbackParameters;
            Task.Run(
                () =>
                    OnNotifyDehydrateCompletion(callbackInfo, callbackParameters));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void OnNotifyDehydrateCompletion(CldApi.CF_CALLBACK_INFO CallbackInfo, CldApi.CF_CALLBACK_PARAMETERS CallbackParameters)
        {
            string path = GetFullPath(CallbackInfo.NormalizedPath, CallbackInfo.VolumeDosName);
            var context = new PlaceholderDehydrationContext();
            try
            {
                FileMetadataInfo fileMetadata = CreateFileSystemItemMetadata(CallbackInfo);
            }
            catch (Exception ex)
            {
                this.logger.Error(ex.StackTrace);
                Debug.WriteLine($"OnNotifyDehydrateCompletion: {ex.Message}");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnNotifyFileOpenCompletion(in CldApi.CF_CALLBACK_INFO CallbackInfo, in CldApi.CF_CALLBACK_PARAMETERS CallbackParameters)
        {
            var callbackInfo = CallbackInfo;
            var callbackParameters = CallbackParameters;
            Task.Run(
                () =>
                    OnNotifyFileOpenCompletion(callbackInfo, callbackParameters));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void OnNotifyFileOpenCompletion(CldApi.CF_CALLBACK_INFO CallbackInfo, CldApi.CF_CALLBACK_PARAMETERS CallbackParameters)
        {
            string path = GetFullPath(CallbackInfo.NormalizedPath, CallbackInfo.VolumeDosName);
            var context = new WindowsOperationContext();
            try
            {
                FileMetadataInfo fileSystemItemMetadata = CreateFileSystemItemMetadata(CallbackInfo);
                var operationContext = new WindowsOperationContext(callbackInfo: CallbackInfo, callbackParameters: CallbackParameters);
                var clientNotification = new ClientNotificationsWindows(operationContext);

                IFileSystemItem fileSystemItem = new FileItem(fileSystemItemMetadata);

                FileLock fileLock = new FileLock(engine, fileSystemItem);

                if (fileLock.IsLocked())
                {
                    this.logger.Info($"EventFileOpenError - Condition [File Is Locked]: {fileSystemItem.FullPath}");

                    clientNotification.EventFileOpenError();
                }
                else
                {
                    this.logger.Info($"EventNone : {fileSystemItem.FullPath}");

                    // The lock taken here is released by OnNotifyFileCloseCompletion, but only
                    // when FileLock reports it as self-locked.
                    await engine.acquireLockAsync(fileSystemItem);

                    context.Remove(path);
                }
            }
            catch(Exception ex)
            {
                this.logger.Error(ex.StackTrace);
                Debug.WriteLine($"OnNotifyFileOpenCompletion: {ex.Message}");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnNotifyFileCloseCompletion(in CldApi.CF_CALLBACK_INFO CallbackInfo, in CldApi.CF_CALLBACK_PARAMETERS CallbackParameters)
        {
            var callbackInfo = CallbackInfo;
            var callbackParameters = CallbackParameters;
            Task.Run(
                () =>
                    OnNotifyFileCloseCompletion(callbackInfo, callbackParameters));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void OnNotifyFileCloseCompletion(CldApi.CF_CALLBACK_INFO CallbackInfo, CldApi.CF_CALLBACK_PARAMETERS CallbackParameters)
        {
            string path = GetFullPath(CallbackInfo.NormalizedPath, CallbackInfo.VolumeDosName);
            var context = new WindowsOperationContext();

            try
            {
                FileMetadataInfo fileSystemItemMetadata = CreateFileSystemItemMetadata(CallbackInfo);

                var operationContext = new WindowsOperationContext(callbackInfo: CallbackInfo, callbackParameters: CallbackParameters);

                var clientNotification = new ClientNotificationsWindows(operationContext);

                IFileSystemItem fileSystemItem = fileSystemItem = new FileItem(fileSystemItemMetadata);

                // isModified starts null, so the check below always replaces it with the flag
                // value.
                bool? isModified = null;

                bool record = CallbackParameters.Close.Flags.HasFlag(CldApi.CF_CALLBACK_CLOSE_COMPLETION_FLAGS.CF_CALLBACK_CLOSE_COMPLETION_FLAG_MODIFIED);

                if (isModified == null) 
                    isModified = record;

                IFile file = (IFile)(this.engine.Get(fileSystemItem));
                FileLock fileLock = new FileLock(this.engine, fileSystemItem);

                // In both branches the event sent depends only on IsSynced: EventNone when synced,
                // EventFileModifiedPlaceholder when not. The modified flag changes only the log
                // text.
                if (isModified == false)
                {
                    if (file.IsSynced() == true)
                    {
                        this.logger.Info($"EventNone - Condition [Synced And Not Modified]: {path}");

                        clientNotification.EventNone();
                    }
                    else
                    {
                        this.logger.Info($"EventFileModifiedPlaceholder - Condition [Not Synced And Not Modified]: {path}");

                        clientNotification.EventFileModifiedPlaceholder();
                    }
                }
                else
                {
                    if (file.IsSynced() == true)
                    {
                        this.logger.Info($"EventNone - Condition [Synced And Modified]: {path}");

                        clientNotification.EventNone();
                    }
                    else
                    {
                        this.logger.Info($"EventFileModifiedPlaceholder - Condition [Not Synced And Modified]: {path}");
                        
                        clientNotification.EventFileModifiedPlaceholder();
                    }
                }

                // Releases only a lock this process holds, pairing with the acquireLockAsync call
                // in the open-completion handler.
                if (fileLock.IsSelfLocked() == true)
                {
                    await engine.releaseLockAsync(fileSystemItem);
                }
                context.Remove(path);

            }
            catch (Exception ex)
            {
                this.logger.Error(ex.StackTrace);
                Debug.WriteLine($"OnNotifyFileCloseCompletion: {ex.Message}");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnNotifyRename(in CldApi.CF_CALLBACK_INFO CallbackInfo, in CldApi.CF_CALLBACK_PARAMETERS CallbackParameters)
        {
            // Same copy-and-queue pattern as the other callbacks.
            var callbackInfo = CallbackInfo;
            var callbackParameters = CallbackParameters;
            Task.Run(
                () =>
                    OnNotifyRename(callbackInfo, callbackParameters));
        }

        /// <summary>
        /// Moves the item on the remote side and acknowledges the rename, or refuses it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void OnNotifyRename(CldApi.CF_CALLBACK_INFO CallbackInfo, CldApi.CF_CALLBACK_PARAMETERS CallbackParameters)
        {
            string path = GetFullPath(CallbackInfo.NormalizedPath, CallbackInfo.VolumeDosName);
            // The target path is joined with the source's volume name; for example, "C:" and
            // "\docs\b.txt" give "C:\docs\b.txt". Both paths are passed to LogError if the rename
            // fails.
            string newPath = GetFullPath(CallbackParameters.Rename.TargetPath.ToString(), CallbackInfo.VolumeDosName);
            var context = new RenameConfirmationResultContext(CallbackInfo, engine);
            try
            {
                FileMetadataInfo fileMetadata = CreateFileSystemItemMetadata(CallbackInfo);
                var operationContext = new WindowsOperationContext(CallbackInfo, CallbackParameters);
                var clientNotification = new ClientNotificationsWindows(operationContext);

                // Same folder test as in the delete handlers.
                var itemType = CallbackParameters.Rename.Flags.HasFlag(CldApi.CF_CALLBACK_RENAME_FLAGS.CF_CALLBACK_RENAME_FLAG_IS_DIRECTORY) ? FileSystemItemType.Folder : FileSystemItemType.File;

                IFileSystemItem fileSystemItem = null;

                if (itemType == FileSystemItemType.Folder)
                {
                    FolderMetadataInfo folderMetadata = new FolderMetadataInfo(fileMetadata);
                    
                    fileSystemItem = new FolderItem(folderMetadata);
                }
                else
                {
                    FileMetadataInfo fileMetadata2 = new FileMetadataInfo(fileMetadata);

                    fileSystemItem = new FileItem(fileMetadata2);

                }

                IFile oldFile = (IFile)this.engine.Get(fileSystemItem);
                // The new file keeps the old item's metadata; only its identity changes, to the
                // target path.
                IFile newFile = new File(new Identity<string>(newPath), fileSystemItem.Meta);

                // A rename the settings forbid is refused in the acknowledgement.
                if (await this.engine.FilterAsync(OperationType.Move, path, newPath))
                {
                    context.ReportStatus("Rename is not permitted.", (uint)UnityWrapper.NtStatus.STATUS_ACCESS_DENIED);
                    return;
                }

                // The remote side moves first, so a failed move refuses the local rename.
                await this.engine.MoveAsync(oldFile, newFile);

                // Confirms only after the filter allowed the rename and MoveAsync returned. Any
                // exception instead reports STATUS_UNSUCCESSFUL with the exception message.
                context.ReturnConfirmationResult();
            }
            catch (Exception ex)
            {
                this.engine.LogError(ex.Message, path, newPath, ex);
                Debug.WriteLine($"OnNotifyRename: {ex.Message}");
                context.ReportStatus(ex.Message, (uint)UnityWrapper.NtStatus.STATUS_UNSUCCESSFUL);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnNotifyRenameCompletion(in CldApi.CF_CALLBACK_INFO CallbackInfo, in CldApi.CF_CALLBACK_PARAMETERS CallbackParameters)
        {
            var callbackInfo = CallbackInfo;
            var callbackParameters = CallbackParameters;
            Task.Run(
                () =>
                    OnNotifyRenameCompletion(callbackInfo, callbackParameters));
        }

        /// <summary>
        /// The local rename has completed (the remote move was done before it was acknowledged).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void OnNotifyRenameCompletion(CldApi.CF_CALLBACK_INFO CallbackInfo, CldApi.CF_CALLBACK_PARAMETERS CallbackParameters)
        {
            // The source path comes from the callback info and the target from the rename
            // parameters, both on the same volume.
            string oldPath = GetFullPath(CallbackInfo.NormalizedPath, CallbackInfo.VolumeDosName);
            string newPath = GetFullPath(CallbackParameters.Rename.TargetPath, CallbackInfo.VolumeDosName);

            var context = new MoveCompletionContext(oldPath);
            try
            {
                FileMetadataInfo fileMetadata = CreateFileSystemItemMetadata(CallbackInfo);

                IFileSystemItem fileSystemItem = new FileItem(fileMetadata);

                // Both paths are set on the context before Remove is called on it. An exception
                // while building the metadata skips Remove and is only logged.
                context.OldPath = oldPath;
                context.NewPath = newPath; 
                context.Remove();
            }
            catch (Exception ex)
            {
                this.logger.Error(ex.StackTrace);
                Debug.WriteLine($"OnNotifyRenameCompletion: {ex.Message}");

            }
        }
    }
}
