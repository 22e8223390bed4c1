/*
 * Collects the children of one folder listing and sends them to the platform as placeholders.
 * ReportResult appends children and ReportChildrenTotalCount stores a count; neither call sends
 * anything. Setting IsFinal to true hands a snapshot of everything collected to ReturnChildren.
 * ReturnChildren splits the children into batches of at most 100 and sends each batch through the
 * private ReportStatus as a TRANSFER_PLACEHOLDERS operation for the folder named by the callback.
 * Only the last batch carries the flag that marks the listing complete.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using VirtualFile.Interface.File;
using VirtualFile.Interface.ResultContext;
using VirtualFile.Windows.Engines;
using Vanara.PInvoke;
using static Vanara.PInvoke.CldApi;

namespace VirtualFile.Windows.Context
{
    internal class FolderListingResultContext : ResultContext, IFolderListingResultContext
    {
        private readonly string rootPath;

        internal FolderListingResultContext(CF_CALLBACK_INFO callback, Engine engine) : base(callback, engine)
        {
        }

        /// <summary>
        /// Grows across every ReportResult call, in order, and is never cleared here. A child
        /// reported twice is therefore sent twice.
        /// </summary>
        private readonly List<IFileSystemItemMetadata> reported = new List<IFileSystemItemMetadata>();
        private long reportedTotalCount;
        private bool isFinal;

        public Task ReportResult(IEnumerable<IFileSystemItemMetadata> children)
        {
            // AddRange enumerates the sequence at once, so a lazy sequence is evaluated during
            // this call. A null sequence throws ArgumentNullException.
            reported.AddRange(children);
            return Task.CompletedTask;
        }

        public Task ReportChildrenTotalCount(long childrenTotalCount)
        {
            // Each call replaces the previous value.
            reportedTotalCount = childrenTotalCount;
            return Task.CompletedTask;
        }

        public bool IsFinal
        {
            get => isFinal;
            set
            {
                // Children are sent only when the value turns true while isFinal is false. Setting
                // true twice sends once, but going back to false and then true sends the whole
                // list again.
                if (value && !isFinal)
                    ReturnChildren(reported.ToArray(), reportedTotalCount);
                isFinal = value;
            }
        }

        public void ReturnChildren(IFileSystemItemMetadata[] aChildrenBlock, long childrenTotalCount)
        {
            unsafe
            {
                var size = sizeof(CF_PLACEHOLDER_CREATE_INFO);

                // Maximum entries per array element
                var maxEntries = 100;

                var total = aChildrenBlock.LongLength;

                // Batch sizing example with 250 children: count is 2 and remainder is 50, so count
                // becomes 3 batches of 100, 100 and 50. With 200 children the remainder is 0, so
                // count stays 2 and remainder becomes 100, giving two full batches.
                var count = total / maxEntries;
                var remainder = total % maxEntries;
                count = remainder == 0 ? count : count + 1;
                // With no remainder, the last batch is a full one; an empty folder gets one empty batch.
                remainder = remainder == 0 && total > 0 ? maxEntries : remainder;
                count = Math.Max(count, 1);

                for (var part = 0; part < count; part++)
                {
                    // Only the last batch may be short; every earlier batch holds exactly
                    // maxEntries entries.
                    var createCount = part == count - 1 ? remainder : maxEntries;

                    // Array block to pass to CfExecute
                    CF_PLACEHOLDER_CREATE_INFO[] placeHolder = new CF_PLACEHOLDER_CREATE_INFO[createCount];
                    // Holds the handles for this batch only. They are freed in the finally block
                    // after the batch is sent, whether or not the send succeeded.
                    var pins = new List<GCHandle>();

                    // i walks the source array from part * maxEntries while x walks the batch from
                    // 0. For example, part 2 of 250 children covers i = 200..249 and x = 0..49.
                    for (int i = part * maxEntries, x = 0; i < ((part * maxEntries) + createCount); i++, x++)
                    {
                        // Every child must be a FileSystemItemMetadataExt; any other type makes
                        // this cast throw.
                        var childInfo = (FileSystemItemMetadataExt)aChildrenBlock[i];

                        // The name and identity stay pinned until the batch has been sent.
                        var name = GCHandle.Alloc((childInfo.FileNameRelative + "\0").ToCharArray(), GCHandleType.Pinned);
                        // The identity object is pinned so FileIdentity can hold its address. Its
                        // Length is sent as FileIdentityLength.
                        var itemId = GCHandle.Alloc(childInfo.ItemId, GCHandleType.Pinned);
                        pins.Add(name);
                        pins.Add(itemId);
                            {
                                placeHolder[x].FileIdentity = itemId.AddrOfPinnedObject();
                                placeHolder[x].FileIdentityLength = (uint)childInfo.ItemId.Length;
                                placeHolder[x].RelativeFileName = (char*)name.AddrOfPinnedObject();
                                // Each placeholder is created already in sync and supersedes an
                                // existing placeholder of the same name.
                                placeHolder[x].Flags = CF_PLACEHOLDER_CREATE_FLAGS.CF_PLACEHOLDER_CREATE_FLAG_MARK_IN_SYNC | CF_PLACEHOLDER_CREATE_FLAGS.CF_PLACEHOLDER_CREATE_FLAG_SUPERSEDE;
                                placeHolder[x].FsMetadata.FileSize = childInfo.Fmtdata.FileSize;
                                placeHolder[x].FsMetadata.BasicInfo.AttributesAsFileAttributes = childInfo.Fmtdata.FileAttributes;
                                // Each timestamp passes through ToFileTimeOffset and then
                                // ToFileTime to give the FILETIME count that the placeholder
                                // metadata holds.
                                placeHolder[x].FsMetadata.BasicInfo.CreationTime = childInfo.Fmtdata.CreationTime.ToFileTimeOffset().ToFileTime();
                                placeHolder[x].FsMetadata.BasicInfo.LastAccessTime = childInfo.Fmtdata.LastAccessTime.ToFileTimeOffset().ToFileTime();
                                placeHolder[x].FsMetadata.BasicInfo.LastWriteTime = childInfo.Fmtdata.LastWriteTime.ToFileTimeOffset().ToFileTime();
                                placeHolder[x].FsMetadata.BasicInfo.ChangeTime = childInfo.Fmtdata.ChangeTime.ToFileTimeOffset().ToFileTime();
                                placeHolder[x].FileIdentityLength = (uint)childInfo.ItemId.Length;

                            }

                    }

                    // DISABLE_ON_DEMAND_POPULATION, with the last batch, tells the filter the listing is
                    // complete, so it does not ask for this folder again. The returned entriesProcessed
                    // is not used.
                    try
                    {
                        // Sends createCount entries of this batch, with NONE as the flag for every
                        // batch before the last.
                        ReportStatus(placeHolder, createCount, part == count - 1 ? CF_OPERATION_TRANSFER_PLACEHOLDERS_FLAGS.CF_OPERATION_TRANSFER_PLACEHOLDERS_FLAG_DISABLE_ON_DEMAND_POPULATION : CF_OPERATION_TRANSFER_PLACEHOLDERS_FLAGS.CF_OPERATION_TRANSFER_PLACEHOLDERS_FLAG_NONE, Vanara.PInvoke.NTStatus.STATUS_SUCCESS, out var entriesProcessed);
                    }
                    finally
                    {
                        pins.ForEach(pin => pin.Free());
                    }
                }

            }
        }

        /// <summary>
        /// The batch array is pinned by fixed only for the duration of the CfExecute call. The
        /// parent folder is taken from the callback's FileIdentity.
        /// </summary>
        private void ReportStatus(CF_PLACEHOLDER_CREATE_INFO[] placeHolder, long placeholderCount, CF_OPERATION_TRANSFER_PLACEHOLDERS_FLAGS flags, Vanara.PInvoke.NTStatus status, out uint entriesProcessed)
        {
            try
            {
                unsafe
                {
                    fixed (CF_PLACEHOLDER_CREATE_INFO* ptrPlaceHolder = placeHolder)
                    {
                        CF_OPERATION_INFO opInfo = new CF_OPERATION_INFO()
                        {
                            StructSize = (uint)sizeof(CF_OPERATION_INFO),
                            Type = CF_OPERATION_TYPE.CF_OPERATION_TYPE_TRANSFER_PLACEHOLDERS,
                            ConnectionKey = callback.ConnectionKey,
                            TransferKey = callback.TransferKey,
                            CorrelationVector = callback.CorrelationVector,
                            SyncStatus = callback.SyncStatus,
                            RequestKey = callback.RequestKey,
                        };

                        CF_OPERATION_PARAMETERS.TRANSFERPLACEHOLDERS transferData = new CF_OPERATION_PARAMETERS.TRANSFERPLACEHOLDERS()
                        {
                            CompletionStatus = status,
                            ParentItemIdentity = (void*)callback.FileIdentity,
                            ParentItemIdentityLength = callback.FileIdentityLength,
                            PlaceholderArray = (IntPtr)ptrPlaceHolder,
                            PlaceholderCount = (uint)placeholderCount,
                            Flags = flags,
                            EntriesProcessed = 0,
                        };

                        // The parameters go into the shared opParam field, which is passed by ref.
                        // That lets the EntriesProcessed value written by CfExecute be read back
                        // on the next line.
                        this.opParam.TransferPlaceholders = transferData;

                        Vanara.PInvoke.NTStatus operationStatus = CloudFilter.CfExecute(in opInfo, ref this.opParam);
                        entriesProcessed = this.opParam.TransferPlaceholders.EntriesProcessed;

                        ThrowIfFailed(operationStatus);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public void ReportStatus(string message, uint code)
        {
            // Forwards to the base sender under this context's operationType field.
            base.ReportStatus(this.opParam, operationType, message, code);
        }
    }
}
