// Stand-in for Vanara.PInvoke.CldApi, the managed face of the Windows Cloud Filter API (cldapi.dll),
// which is not served here. Same namespace and names as the calls of 006_VirtualFile, so that code
// compiles unchanged. Placeholder state is kept per full path in memory (see PlaceholderStore);
// sync-root connections are kept by key. No filter driver exists here: a later driver
// raises the callbacks (FETCH_PLACEHOLDERS, FETCH_DATA, ...) and receives CfExecute replies through
// the Executed event.
using System;
using System.Runtime.InteropServices;
using static Vanara.PInvoke.Kernel32;

namespace Vanara.PInvoke
{
    public static partial class CldApi
    {
        public delegate void CF_CALLBACK(in CF_CALLBACK_INFO CallbackInfo, in CF_CALLBACK_PARAMETERS CallbackParameters);

        public enum CF_CALLBACK_TYPE : uint
        {
            CF_CALLBACK_TYPE_FETCH_DATA,
            CF_CALLBACK_TYPE_VALIDATE_DATA,
            CF_CALLBACK_TYPE_CANCEL_FETCH_DATA,
            CF_CALLBACK_TYPE_FETCH_PLACEHOLDERS,
            CF_CALLBACK_TYPE_CANCEL_FETCH_PLACEHOLDERS,
            CF_CALLBACK_TYPE_NOTIFY_FILE_OPEN_COMPLETION,
            CF_CALLBACK_TYPE_NOTIFY_FILE_CLOSE_COMPLETION,
            CF_CALLBACK_TYPE_NOTIFY_DEHYDRATE,
            CF_CALLBACK_TYPE_NOTIFY_DEHYDRATE_COMPLETION,
            CF_CALLBACK_TYPE_NOTIFY_DELETE,
            CF_CALLBACK_TYPE_NOTIFY_DELETE_COMPLETION,
            CF_CALLBACK_TYPE_NOTIFY_RENAME,
            CF_CALLBACK_TYPE_NOTIFY_RENAME_COMPLETION,
            CF_CALLBACK_TYPE_NONE = 0xffffffff,
        }

        [Flags]
        public enum CF_CONNECT_FLAGS : uint
        {
            CF_CONNECT_FLAG_NONE = 0,
            CF_CONNECT_FLAG_REQUIRE_PROCESS_INFO = 2,
            CF_CONNECT_FLAG_REQUIRE_FULL_FILE_PATH = 4,
            CF_CONNECT_FLAG_BLOCK_SELF_IMPLICIT_HYDRATION = 8,
        }

        [Flags]
        public enum CF_CALLBACK_DELETE_FLAGS : uint { CF_CALLBACK_DELETE_FLAG_NONE = 0, CF_CALLBACK_DELETE_FLAG_IS_DIRECTORY = 1, CF_CALLBACK_DELETE_FLAG_IS_UNDELETE = 2 }

        [Flags]
        public enum CF_CALLBACK_RENAME_FLAGS : uint { CF_CALLBACK_RENAME_FLAG_NONE = 0, CF_CALLBACK_RENAME_FLAG_IS_DIRECTORY = 1, CF_CALLBACK_RENAME_FLAG_SOURCE_IN_SCOPE = 2, CF_CALLBACK_RENAME_FLAG_TARGET_IN_SCOPE = 4 }

        [Flags]
        public enum CF_CALLBACK_CLOSE_COMPLETION_FLAGS : uint { CF_CALLBACK_CLOSE_COMPLETION_FLAG_NONE = 0, CF_CALLBACK_CLOSE_COMPLETION_FLAG_DELETED = 1, CF_CALLBACK_CLOSE_COMPLETION_FLAG_MODIFIED = 2 }

        public enum CF_OPERATION_TYPE : uint
        {
            CF_OPERATION_TYPE_TRANSFER_DATA,
            CF_OPERATION_TYPE_RETRIEVE_DATA,
            CF_OPERATION_TYPE_ACK_DATA,
            CF_OPERATION_TYPE_RESTART_HYDRATION,
            CF_OPERATION_TYPE_TRANSFER_PLACEHOLDERS,
            CF_OPERATION_TYPE_ACK_DEHYDRATE,
            CF_OPERATION_TYPE_ACK_DELETE,
            CF_OPERATION_TYPE_ACK_RENAME,
            /// <summary>Not in cfapi.h (Windows reports progress with CfReportProviderProgress); the code sends it through CfExecute.</summary>
            CF_OPERATION_TYPE_REPORT_PROGRESS,
        }

        [Flags]
        public enum CF_OPERATION_TRANSFER_PLACEHOLDERS_FLAGS : uint
        {
            CF_OPERATION_TRANSFER_PLACEHOLDERS_FLAG_NONE = 0,
            CF_OPERATION_TRANSFER_PLACEHOLDERS_FLAG_STOP_ON_ERROR = 1,
            CF_OPERATION_TRANSFER_PLACEHOLDERS_FLAG_DISABLE_ON_DEMAND_POPULATION = 2,
            /// <summary>Not in cfapi.h; the code sets it on every slice of a listing.</summary>
            CF_OPERATION_TRANSFER_PLACEHOLDERS_FLAG_MARK_FIRST_PLACEHOLDER_AS_LAST = 4,
        }

        public enum CF_SYNC_PROVIDER_STATUS : uint
        {
            CF_PROVIDER_STATUS_DISCONNECTED = 0,
            CF_PROVIDER_STATUS_IDLE = 1,
            CF_PROVIDER_STATUS_POPULATE_NAMESPACE = 2,
            CF_PROVIDER_STATUS_POPULATE_METADATA = 4,
            CF_PROVIDER_STATUS_POPULATE_CONTENT = 8,
            CF_PROVIDER_STATUS_SYNC_INCREMENTAL = 16,
            CF_PROVIDER_STATUS_SYNC_FULL = 32,
            CF_PROVIDER_STATUS_CONNECTIVITY_LOST = 64,
            CF_PROVIDER_STATUS_CLEAR_FLAGS = 0x80000000,
            CF_PROVIDER_STATUS_TERMINATED = 0xC0000001,
            CF_PROVIDER_STATUS_ERROR = 0xC0000002,
            /// <summary>Not in cfapi.h; used by the code's REPORT_PROGRESS reply.</summary>
            CF_PROVIDER_STATUS_TRANSFER_IN_PROGRESS = 0x100,
            /// <summary>Not in cfapi.h; used by the code's REPORT_PROGRESS reply.</summary>
            CF_PROVIDER_STATUS_TRANSFER_COMPLETED = 0x200,
        }

        [Flags]
        public enum CF_PLACEHOLDER_CREATE_FLAGS : uint
        {
            CF_PLACEHOLDER_CREATE_FLAG_NONE = 0,
            CF_PLACEHOLDER_CREATE_FLAG_DISABLE_ON_DEMAND_POPULATION = 1,
            CF_PLACEHOLDER_CREATE_FLAG_MARK_IN_SYNC = 2,
            CF_PLACEHOLDER_CREATE_FLAG_SUPERSEDE = 4,
            CF_PLACEHOLDER_CREATE_FLAG_ALWAYS_FULL = 8,
        }

        [Flags]
        public enum CF_CREATE_FLAGS : uint { CF_CREATE_FLAG_NONE = 0, CF_CREATE_FLAG_STOP_ON_ERROR = 1 }

        [Flags]
        public enum CF_PLACEHOLDER_STATE : uint
        {
            CF_PLACEHOLDER_STATE_NO_STATES = 0,
            CF_PLACEHOLDER_STATE_PLACEHOLDER = 1,
            CF_PLACEHOLDER_STATE_SYNC_ROOT = 2,
            CF_PLACEHOLDER_STATE_ESSENTIAL_PROP_PRESENT = 4,
            CF_PLACEHOLDER_STATE_IN_SYNC = 8,
            CF_PLACEHOLDER_STATE_PARTIAL = 0x10,
            CF_PLACEHOLDER_STATE_PARTIALLY_ON_DISK = 0x20,
            CF_PLACEHOLDER_STATE_INVALID = 0xffffffff,
        }

        public enum CF_IN_SYNC_STATE : uint { CF_IN_SYNC_STATE_NOT_IN_SYNC, CF_IN_SYNC_STATE_IN_SYNC }

        public enum CF_PIN_STATE : uint { CF_PIN_STATE_UNSPECIFIED, CF_PIN_STATE_PINNED, CF_PIN_STATE_UNPINNED, CF_PIN_STATE_EXCLUDED, CF_PIN_STATE_INHERIT }

        [Flags]
        public enum CF_SET_IN_SYNC_FLAGS : uint { CF_SET_IN_SYNC_FLAG_NONE = 0 }

        [Flags]
        public enum CF_CONVERT_FLAGS : uint
        {
            CF_CONVERT_FLAG_NONE = 0,
            CF_CONVERT_FLAG_MARK_IN_SYNC = 1,
            CF_CONVERT_FLAG_DEHYDRATE = 2,
            CF_CONVERT_FLAG_ENABLE_ON_DEMAND_POPULATION = 4,
            CF_CONVERT_FLAG_ALWAYS_FULL = 8,
        }

        [Flags]
        public enum CF_UPDATE_FLAGS : uint
        {
            CF_UPDATE_FLAG_NONE = 0,
            CF_UPDATE_FLAG_VERIFY_IN_SYNC = 1,
            CF_UPDATE_FLAG_MARK_IN_SYNC = 2,
            CF_UPDATE_FLAG_DEHYDRATE = 4,
            CF_UPDATE_FLAG_ENABLE_ON_DEMAND_POPULATION = 8,
            CF_UPDATE_FLAG_DISABLE_ON_DEMAND_POPULATION = 16,
            CF_UPDATE_FLAG_REMOVE_FILE_IDENTITY = 32,
            CF_UPDATE_FLAG_CLEAR_IN_SYNC = 64,
        }

        [Flags]
        public enum CF_DEHYDRATE_FLAGS : uint { CF_DEHYDRATE_FLAG_NONE = 0, CF_DEHYDRATE_FLAG_BACKGROUND = 1 }

        [Flags]
        public enum CF_REVERT_FLAGS : uint { CF_REVERT_FLAG_NONE = 0 }

        public enum CF_PLACEHOLDER_INFO_CLASS : uint { CF_PLACEHOLDER_INFO_BASIC, CF_PLACEHOLDER_INFO_STANDARD }

        /// <summary>Connection handle; null once disconnected (the code tests and clears it so).</summary>
        public struct CF_CONNECTION_KEY
        {
            public long? Handle;
        }

        /// <summary>A pointer field the code fills both from a pinned IntPtr and from a void*.</summary>
        public unsafe struct CF_POINTER
        {
            public IntPtr Value;
            public static implicit operator CF_POINTER(IntPtr p) => new CF_POINTER { Value = p };
            public static implicit operator CF_POINTER(void* p) => new CF_POINTER { Value = (IntPtr)p };
            public static implicit operator IntPtr(CF_POINTER p) => p.Value;
        }

        public struct CF_CALLBACK_REGISTRATION
        {
            public CF_CALLBACK_TYPE Type;
            public CF_CALLBACK Callback;
            public static readonly CF_CALLBACK_REGISTRATION CF_CALLBACK_REGISTRATION_END = new CF_CALLBACK_REGISTRATION { Type = CF_CALLBACK_TYPE.CF_CALLBACK_TYPE_NONE };
        }

        public struct CF_CALLBACK_INFO
        {
            public uint StructSize;
            public CF_CONNECTION_KEY ConnectionKey;
            public IntPtr CallbackContext;
            public string VolumeGuidName;
            public string VolumeDosName;
            public uint VolumeSerialNumber;
            public long SyncRootFileId;
            public IntPtr SyncRootIdentity;
            public uint SyncRootIdentityLength;
            public long FileId;
            public long FileSize;
            public IntPtr FileIdentity;
            public uint FileIdentityLength;
            public string NormalizedPath;
            public long TransferKey;
            public byte PriorityHint;
            public IntPtr CorrelationVector;
            public IntPtr ProcessInfo;
            public long RequestKey;
            /// <summary>Not in cfapi.h's callback info; copied into replies by the code.</summary>
            public IntPtr SyncStatus;
        }

        [Flags]
        public enum CF_CALLBACK_FETCH_DATA_FLAGS : uint { CF_CALLBACK_FETCH_DATA_FLAG_NONE = 0, CF_CALLBACK_FETCH_DATA_FLAG_RECOVERY = 1, CF_CALLBACK_FETCH_DATA_FLAG_EXPLICIT_HYDRATION = 2 }

        [Flags]
        public enum CF_CALLBACK_VALIDATE_DATA_FLAGS : uint { CF_CALLBACK_VALIDATE_DATA_FLAG_NONE = 0, CF_CALLBACK_VALIDATE_DATA_FLAG_EXPLICIT_HYDRATION = 2 }

        /// <summary>
        /// In cfapi.h this is a union read by callback type. Here each member is its own field, so
        /// a member that does not match the callback reads as zero rather than as another member's
        /// bytes.
        /// </summary>
        public struct CF_CALLBACK_PARAMETERS
        {
            public uint ParamSize;
            public FETCHDATA FetchData;
            public VALIDATEDATA ValidateData;
            public DELETE Delete;
            public RENAME Rename;
            public CLOSECOMPLETION Close;

            public struct FETCHDATA
            {
                public CF_CALLBACK_FETCH_DATA_FLAGS Flags;
                public long RequiredFileOffset;
                public long RequiredLength;
                public long OptionalFileOffset;
                public long OptionalLength;
                public long LastDehydrationTime;
            }

            public struct VALIDATEDATA
            {
                public CF_CALLBACK_VALIDATE_DATA_FLAGS Flags;
                public long RequiredFileOffset;
                public long RequiredLength;
            }

            public struct DELETE { public CF_CALLBACK_DELETE_FLAGS Flags; }

            public struct RENAME
            {
                public CF_CALLBACK_RENAME_FLAGS Flags;
                public string TargetPath;
            }

            public struct CLOSECOMPLETION { public CF_CALLBACK_CLOSE_COMPLETION_FLAGS Flags; }
        }

        public struct CF_OPERATION_INFO
        {
            public uint StructSize;
            public CF_OPERATION_TYPE Type;
            public CF_CONNECTION_KEY ConnectionKey;
            public long TransferKey;
            public IntPtr CorrelationVector;
            public IntPtr SyncStatus;
            public long RequestKey;
        }

        /// <summary>The parameter union of CfExecute, laid out here as separate members.</summary>
        public struct CF_OPERATION_PARAMETERS
        {
            public uint ParamSize;
            public TRANSFERDATA TransferData;
            public ACKDATA AckData;
            public TRANSFERPLACEHOLDERS TransferPlaceholders;
            public REPORTPROGRESS ReportProgress;
            public ACKDEHYDRATE AckDehydrate;

            public struct ACKDEHYDRATE
            {
                public uint Flags;
                public NTStatus CompletionStatus;
                public IntPtr FileIdentity;
                public uint FileIdentityLength;
            }

            public struct TRANSFERDATA
            {
                public uint Flags;
                public NTStatus CompletionStatus;
                public IntPtr Buffer;
                public long Offset;
                public long Length;
            }

            public struct ACKDATA
            {
                public uint Flags;
                public NTStatus CompletionStatus;
                public long Offset;
                public long Length;
            }

            public struct TRANSFERPLACEHOLDERS
            {
                public CF_OPERATION_TRANSFER_PLACEHOLDERS_FLAGS Flags;
                public NTStatus CompletionStatus;
                public long PlaceholderTotalCount;
                public IntPtr PlaceholderArray;
                public uint PlaceholderCount;
                public uint EntriesProcessed;
                /// <summary>Not in cfapi.h.</summary>
                public CF_POINTER ParentItemIdentity;
                public uint ParentItemIdentityLength;
                public static implicit operator TRANSFERPLACEHOLDERS(TRANSFERPLACEHOLDERS_FLAGS f) => new TRANSFERPLACEHOLDERS
                {
                    Flags = f.Flags,
                    CompletionStatus = f.CompletionStatus,
                    PlaceholderTotalCount = f.PlaceholderTotalCount,
                    PlaceholderCount = f.PlaceholderCount,
                    PlaceholderArray = f.ManagedArray == IntPtr.Zero ? IntPtr.Zero : GCHandle.FromIntPtr(f.ManagedArray).AddrOfPinnedObject(),
                };

            }

            /// <summary>
            /// Not in cfapi.h: the shape SyncProvider fills, with the entries given as a span. The span is
            /// copied when set, so the struct can live outside the caller's frame.
            /// </summary>
            public struct TRANSFERPLACEHOLDERS_FLAGS
            {
                public CF_OPERATION_TRANSFER_PLACEHOLDERS_FLAGS Flags;
                public NTStatus CompletionStatus;
                public long PlaceholderTotalCount;
                public uint PlaceholderCount;
                internal IntPtr ManagedArray;

                public Span<CF_PLACEHOLDER_CREATE_INFO> PlaceholderArray
                {
                    get => ManagedArray == IntPtr.Zero ? Span<CF_PLACEHOLDER_CREATE_INFO>.Empty : (CF_PLACEHOLDER_CREATE_INFO[])GCHandle.FromIntPtr(ManagedArray).Target;
                    set => ManagedArray = GCHandle.ToIntPtr(GCHandle.Alloc(value.ToArray(), GCHandleType.Pinned));
                }
            }

            public struct REPORTPROGRESS
            {
                public CF_SYNC_PROVIDER_STATUS ProviderStatus;
                public long TotalAcrossAllTransfers;
                public long ProgressCompleted;
                public long ProgressTotal;
            }
        }

        /// <summary>Times as FILETIME ticks (LARGE_INTEGER), as in cfapi's FILE_BASIC_INFO.</summary>
        public struct CF_BASIC_INFO
        {
            public long CreationTime;
            public long LastAccessTime;
            public long LastWriteTime;
            public long ChangeTime;
            public FileFlagsAndAttributes FileAttributes;

            public System.IO.FileAttributes AttributesAsFileAttributes
            {
                get => (System.IO.FileAttributes)FileAttributes;
                set => FileAttributes = (FileFlagsAndAttributes)value;
            }

            public static implicit operator CF_BASIC_INFO(FILE_BASIC_INFO i) => new CF_BASIC_INFO
            {
                CreationTime = Ticks(i.CreationTime),
                LastAccessTime = Ticks(i.LastAccessTime),
                LastWriteTime = Ticks(i.LastWriteTime),
                ChangeTime = Ticks(i.ChangeTime),
                FileAttributes = i.FileAttributes,
            };

            private static long Ticks(System.Runtime.InteropServices.ComTypes.FILETIME t) => ((long)(uint)t.dwHighDateTime << 32) | (uint)t.dwLowDateTime;

        }

        public struct CF_FS_METADATA
        {
            public CF_BASIC_INFO BasicInfo;
            public long FileSize;
        }

        public unsafe struct CF_PLACEHOLDER_CREATE_INFO
        {
            public char* RelativeFileName;
            public CF_FS_METADATA FsMetadata;
            public CF_POINTER FileIdentity;
            public uint FileIdentityLength;
            public CF_PLACEHOLDER_CREATE_FLAGS Flags;
            public HRESULT Result;
            public long CreateUsn;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CF_PLACEHOLDER_BASIC_INFO
        {
            public CF_PIN_STATE PinState;
            public CF_IN_SYNC_STATE InSyncState;
            public long FileId;
            public long SyncRootFileId;
            public uint FileIdentityLength;
            /// <summary>First byte of the identity; the rest follows it in the same buffer.</summary>
            public byte FileIdentity;
        }

        public struct CF_FILE_RANGE
        {
            public long StartingOffset;
            public long Length;
        }
    }
}
