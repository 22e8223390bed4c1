// Stand-in for the functions of Vanara.PInvoke.CldApi (cldapi.dll) that 006_VirtualFile calls.
// Placeholders live in PlaceholderStore, keyed by full path; a handle reaches its path through
// Kernel32.GetFinalPathNameByHandle (the kernel32 stand-in in stubs/Kernel32 outside Windows).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using static Vanara.PInvoke.Kernel32;

namespace Vanara.PInvoke
{
    public static partial class CldApi
    {
        /// <summary>Reparse tag of a cloud placeholder; the stand-in keeps the in-sync and partial bits in its 0xF000 nibble.</summary>
        public const uint IO_REPARSE_TAG_CLOUD = 0x9000001A;
        private const uint TagInSync = 0x1000, TagPartial = 0x2000;

        private static readonly ConcurrentDictionary<long, (string Root, CF_CALLBACK_REGISTRATION[] Callbacks)> connections =
            new ConcurrentDictionary<long, (string Root, CF_CALLBACK_REGISTRATION[] Callbacks)>();
        private static long nextKey;

        /// <summary>Raised on every CfExecute with the reply, so a driver can complete the request it raised.</summary>
        public static event Action<CF_OPERATION_INFO, CF_OPERATION_PARAMETERS> Executed;

        /// <summary>One placeholder as the filter would keep it.</summary>
        public class PlaceholderRecord
        {
            public byte[] Identity = new byte[0];
            public bool InSync;
            public bool Partial;
            /// <summary>The logical size of a partial file, whose bytes stay with the provider.</summary>
            public long Size;
            /// <summary>The item's file id (0 until first seen): a record whose path now names another item is stale.</summary>
            public ulong FileId;
        }

        /// <summary>Placeholders by full path (case-insensitive, as on NTFS).</summary>
        public static readonly ConcurrentDictionary<string, PlaceholderRecord> PlaceholderStore =
            new ConcurrentDictionary<string, PlaceholderRecord>(StringComparer.OrdinalIgnoreCase);

        private delegate uint TagResolver([MarshalAs(UnmanagedType.LPUTF8Str)] string path);
        private static readonly TagResolver tagOf = TagOf;

        /// <summary>Stand-in only (kernel32 stand-in, stubs/Kernel32): the reparse tag GetFileInformationByHandleEx reports for a path.</summary>
        [DllImport("kernel32.dll")]
        private static extern void CfStandInSetTagResolver(TagResolver resolver);

        /// <summary>Stand-in only (kernel32 stand-in): the file id of a path (its inode and birth time), 0 when there is none.</summary>
        [DllImport("kernel32.dll")]
        private static extern ulong CfStandInFileId([MarshalAs(UnmanagedType.LPUTF8Str)] string path);

        /// <summary>
        /// The record of the item at the path, as the filter keeps it with the item: a record left by an item
        /// deleted there goes, and those of an item moved by others (and of what it holds) follow it to its new path.
        /// </summary>
        private static PlaceholderRecord Record(string path)
        {
            if (path == null) return null;
            var id = CfStandInFileId(path = Path.GetFullPath(path));
            if (id == 0) return null;
            if (!PlaceholderStore.TryGetValue(path, out var r))
            {
                var moved = PlaceholderStore.FirstOrDefault(p => p.Value.FileId == id && CfStandInFileId(p.Key) != id).Key;
                if (moved == null) return null;
                MoveRecords(moved, path);
                return PlaceholderStore.TryGetValue(path, out r) ? r : null;
            }
            if (r.FileId == 0) r.FileId = id;
            if (r.FileId == id) return r;
            PlaceholderStore.TryRemove(path, out _);
            return null;
        }

        static CldApi() => CfStandInSetTagResolver(tagOf);

        private static uint TagOf(string path) => Record(path) is PlaceholderRecord r
            ? IO_REPARSE_TAG_CLOUD | (r.InSync ? TagInSync : 0) | (r.Partial ? TagPartial : 0) : 0;

        private static string PathOf(HFILE h)
        {
            var sb = new System.Text.StringBuilder(1024);
            GetFinalPathNameByHandle(h, sb, (uint)sb.Capacity, FinalPathNameOptions.FILE_NAME_NORMALIZED);
            var s = sb.ToString();
            return s == "" ? null : Path.GetFullPath(s.StartsWith(@"\\?\") ? s.Substring(4) : s);
        }

        private static HRESULT NotPlaceholder => unchecked((HRESULT)(int)0x80070178); // ERROR_NOT_A_CLOUD_FILE

        public static HRESULT CfConnectSyncRoot(string SyncRootPath, CF_CALLBACK_REGISTRATION[] CallbackTable, IntPtr CallbackContext, CF_CONNECT_FLAGS ConnectFlags, out CF_CONNECTION_KEY ConnectionKey)
        {
            var key = System.Threading.Interlocked.Increment(ref nextKey);
            connections[key] = (Path.GetFullPath(SyncRootPath), CallbackTable);
            ConnectionKey = new CF_CONNECTION_KEY { Handle = key };
            return HRESULT.S_OK;
        }

        public static HRESULT CfDisconnectSyncRoot(CF_CONNECTION_KEY ConnectionKey)
        {
            if (ConnectionKey.Handle == null || !connections.TryRemove(ConnectionKey.Handle.Value, out _))
                return HRESULT.E_INVALIDARG;
            return HRESULT.S_OK;
        }

        /// <summary>The records of an item and what it holds move to a new path, or go (newPath null).</summary>
        private static void MoveRecords(string path, string newPath)
        {
            path = Path.GetFullPath(path);
            foreach (var key in PlaceholderStore.Keys)
                if ((key == path || key.StartsWith(path + Path.DirectorySeparatorChar)) && PlaceholderStore.TryRemove(key, out var record) && newPath != null)
                    PlaceholderStore[Path.GetFullPath(newPath) + key.Substring(path.Length)] = record;
        }

        /// <summary>Hands a reply to the connection; an unknown connection key fails as on Windows.</summary>
        public static HRESULT CfExecute(in CF_OPERATION_INFO OpInfo, ref CF_OPERATION_PARAMETERS OpParams)
        {
            if (OpInfo.ConnectionKey.Handle == null || !connections.ContainsKey(OpInfo.ConnectionKey.Handle.Value))
                return HRESULT.E_INVALIDARG;
            if (OpInfo.Type == CF_OPERATION_TYPE.CF_OPERATION_TYPE_TRANSFER_PLACEHOLDERS)
                OpParams.TransferPlaceholders.EntriesProcessed = OpParams.TransferPlaceholders.PlaceholderCount;
            Complete(in OpInfo, ref OpParams);
            Executed?.Invoke(OpInfo, OpParams);
            return HRESULT.S_OK;
        }

        /// <summary>Not in Vanara: the code's call shape that replies to a listing straight from the callback info.</summary>
        public static bool CfExecute(in CF_CALLBACK_INFO callbackInfo, CF_OPERATION_PARAMETERS parameters) =>
            CfExecute(in callbackInfo, ref parameters);

        /// <summary>Not in Vanara: as above, with the parameters by reference.</summary>
        public static bool CfExecute(in CF_CALLBACK_INFO callbackInfo, ref CF_OPERATION_PARAMETERS parameters)
        {
            var info = new CF_OPERATION_INFO
            {
                StructSize = (uint)Marshal.SizeOf<CF_OPERATION_INFO>(),
                Type = CF_OPERATION_TYPE.CF_OPERATION_TYPE_TRANSFER_PLACEHOLDERS,
                ConnectionKey = callbackInfo.ConnectionKey,
                TransferKey = callbackInfo.TransferKey,
                CorrelationVector = callbackInfo.CorrelationVector,
                RequestKey = callbackInfo.RequestKey,
            };
            return CfExecute(in info, ref parameters).Succeeded;
        }

        public static HRESULT CfConvertToPlaceholder(HFILE FileHandle, IntPtr FileIdentity, uint FileIdentityLength, CF_CONVERT_FLAGS ConvertFlags, out long ConvertUsn, IntPtr Overlapped = default)
        {
            ConvertUsn = 0;
            var path = PathOf(FileHandle);
            if (!File.Exists(path) && !Directory.Exists(path)) return HRESULT.E_INVALIDARG;
            var r = PlaceholderStore[path] = new PlaceholderRecord();
            r.Identity = Copy(FileIdentity, FileIdentityLength);
            r.InSync = ConvertFlags.HasFlag(CF_CONVERT_FLAGS.CF_CONVERT_FLAG_MARK_IN_SYNC);
            if (ConvertFlags.HasFlag(CF_CONVERT_FLAGS.CF_CONVERT_FLAG_DEHYDRATE) && File.Exists(path)) r.Partial = true;
            return HRESULT.S_OK;
        }

        public static HRESULT CfUpdatePlaceholder(HFILE FileHandle, CF_FS_METADATA FsMetadata, IntPtr FileIdentity, uint FileIdentityLength, CF_FILE_RANGE[] DehydrateRangeArray, uint DehydrateRangeCount, CF_UPDATE_FLAGS UpdateFlags, ref long UpdateUsn, IntPtr Overlapped = default)
        {
            if (!(Record(PathOf(FileHandle)) is PlaceholderRecord r)) return NotPlaceholder;
            r.Identity = UpdateFlags.HasFlag(CF_UPDATE_FLAGS.CF_UPDATE_FLAG_REMOVE_FILE_IDENTITY) ? new byte[0] : Copy(FileIdentity, FileIdentityLength);
            if (UpdateFlags.HasFlag(CF_UPDATE_FLAGS.CF_UPDATE_FLAG_MARK_IN_SYNC)) r.InSync = true;
            if (UpdateFlags.HasFlag(CF_UPDATE_FLAGS.CF_UPDATE_FLAG_CLEAR_IN_SYNC)) r.InSync = false;
            if (UpdateFlags.HasFlag(CF_UPDATE_FLAGS.CF_UPDATE_FLAG_DEHYDRATE) || DehydrateRangeCount > 0) r.Partial = true;
            return HRESULT.S_OK;
        }

        public static HRESULT CfGetPlaceholderInfo(HFILE FileHandle, CF_PLACEHOLDER_INFO_CLASS InfoClass, IntPtr InfoBuffer, uint InfoBufferLength, out uint ReturnedLength)
        {
            ReturnedLength = 0;
            if (!(Record(PathOf(FileHandle)) is PlaceholderRecord r)) return NotPlaceholder;
            var offset = Marshal.OffsetOf(typeof(CF_PLACEHOLDER_BASIC_INFO), "FileIdentity").ToInt32();
            if (InfoBufferLength < offset + r.Identity.Length) return unchecked((HRESULT)(int)0x800700EA); // ERROR_MORE_DATA
            var info = new CF_PLACEHOLDER_BASIC_INFO
            {
                PinState = CF_PIN_STATE.CF_PIN_STATE_UNSPECIFIED,
                InSyncState = r.InSync ? CF_IN_SYNC_STATE.CF_IN_SYNC_STATE_IN_SYNC : CF_IN_SYNC_STATE.CF_IN_SYNC_STATE_NOT_IN_SYNC,
                FileIdentityLength = (uint)r.Identity.Length,
            };
            Marshal.StructureToPtr(info, InfoBuffer, false);
            Marshal.Copy(r.Identity, 0, InfoBuffer + offset, r.Identity.Length);
            ReturnedLength = (uint)(offset + r.Identity.Length);
            return HRESULT.S_OK;
        }

        /// <summary>Reads the state from a FILE_ATTRIBUTE_TAG_INFO: a cloud reparse tag marks a placeholder.</summary>
        public static CF_PLACEHOLDER_STATE CfGetPlaceholderStateFromFileInfo(IntPtr InfoBuffer, FILE_INFO_BY_HANDLE_CLASS InfoClass)
        {
            if (InfoClass != FILE_INFO_BY_HANDLE_CLASS.FileAttributeTagInfo || InfoBuffer == IntPtr.Zero)
                return CF_PLACEHOLDER_STATE.CF_PLACEHOLDER_STATE_INVALID;
            var info = Marshal.PtrToStructure<FILE_ATTRIBUTE_TAG_INFO>(InfoBuffer);
            var tag = info.ReparseTag;
            if (!info.FileAttributes.HasFlag(FileFlagsAndAttributes.FILE_ATTRIBUTE_REPARSE_POINT) || (tag & ~0xF000u) != IO_REPARSE_TAG_CLOUD)
                return CF_PLACEHOLDER_STATE.CF_PLACEHOLDER_STATE_NO_STATES;
            var state = CF_PLACEHOLDER_STATE.CF_PLACEHOLDER_STATE_PLACEHOLDER;
            if ((tag & TagInSync) != 0) state |= CF_PLACEHOLDER_STATE.CF_PLACEHOLDER_STATE_IN_SYNC;
            if ((tag & TagPartial) != 0) state |= CF_PLACEHOLDER_STATE.CF_PLACEHOLDER_STATE_PARTIAL;
            return state;
        }

        public static HRESULT CfSetInSyncState(HFILE FileHandle, CF_IN_SYNC_STATE InSyncState, CF_SET_IN_SYNC_FLAGS InSyncFlags, IntPtr InSyncUsn = default)
        {
            if (!(Record(PathOf(FileHandle)) is PlaceholderRecord r)) return NotPlaceholder;
            r.InSync = InSyncState == CF_IN_SYNC_STATE.CF_IN_SYNC_STATE_IN_SYNC;
            return HRESULT.S_OK;
        }

        /// <summary>Marks a file partial; the local bytes stay (Linux has no sparse hook), the reads come from the driver.</summary>
        public static HRESULT CfDehydratePlaceholder(HFILE FileHandle, long StartingOffset, long Length, CF_DEHYDRATE_FLAGS DehydrateFlags, IntPtr Overlapped = default)
        {
            var path = PathOf(FileHandle);
            if (!(Record(path) is PlaceholderRecord r)) return NotPlaceholder;
            if (!File.Exists(path)) return HRESULT.E_INVALIDARG;
            r.Partial = true;
            return HRESULT.S_OK;
        }

        public static HRESULT CfRevertPlaceholder(HFILE FileHandle, CF_REVERT_FLAGS RevertFlags, IntPtr Overlapped = default)
        {
            var path = PathOf(FileHandle);
            if (!(Record(path) is PlaceholderRecord r)) return NotPlaceholder;
            if (r.Partial) return unchecked((HRESULT)(int)0x8007017C); // ERROR_CLOUD_FILE_INVALID_REQUEST: hydrate first
            PlaceholderStore.TryRemove(path, out _);
            return HRESULT.S_OK;
        }

        /// <summary>Creates each entry under BaseDirectoryPath as an empty file or folder and records it as a placeholder.</summary>
        public static unsafe HRESULT CfCreatePlaceholders(string BaseDirectoryPath, CF_PLACEHOLDER_CREATE_INFO[] PlaceholderArray, uint PlaceholderCount, CF_CREATE_FLAGS CreateFlags, out uint EntriesProcessed)
        {
            EntriesProcessed = 0;
            for (var i = 0; i < PlaceholderCount; i++)
            {
                var info = PlaceholderArray[i];
                var path = Path.Combine(BaseDirectoryPath, new string(info.RelativeFileName));
                var exists = File.Exists(path) || Directory.Exists(path);
                if (exists && !info.Flags.HasFlag(CF_PLACEHOLDER_CREATE_FLAGS.CF_PLACEHOLDER_CREATE_FLAG_SUPERSEDE))
                {
                    PlaceholderArray[i].Result = unchecked((HRESULT)(int)0x800700B7); // ERROR_ALREADY_EXISTS
                    if (CreateFlags.HasFlag(CF_CREATE_FLAGS.CF_CREATE_FLAG_STOP_ON_ERROR)) return PlaceholderArray[i].Result;
                    continue;
                }
                var isDirectory = ((System.IO.FileAttributes)info.FsMetadata.BasicInfo.FileAttributes).HasFlag(System.IO.FileAttributes.Directory);
                // Recorded first, so the new item is never seen without its placeholder state.
                PlaceholderStore[Path.GetFullPath(path)] = new PlaceholderRecord
                {
                    Identity = Copy(info.FileIdentity, info.FileIdentityLength),
                    InSync = info.Flags.HasFlag(CF_PLACEHOLDER_CREATE_FLAGS.CF_PLACEHOLDER_CREATE_FLAG_MARK_IN_SYNC),
                    Partial = !isDirectory && info.FsMetadata.FileSize > 0,
                    Size = info.FsMetadata.FileSize,
                };
                if (isDirectory) Directory.CreateDirectory(path);
                else using (File.Create(path)) { }
                if (info.FsMetadata.BasicInfo.LastWriteTime > 0)
                    File.SetLastWriteTimeUtc(path, DateTime.FromFileTimeUtc(info.FsMetadata.BasicInfo.LastWriteTime));
                PlaceholderArray[i].Result = HRESULT.S_OK;
                EntriesProcessed++;
            }
            return HRESULT.S_OK;
        }

        private static byte[] Copy(IntPtr p, uint length)
        {
            var bytes = new byte[p == IntPtr.Zero ? 0 : length];
            if (bytes.Length > 0) Marshal.Copy(p, bytes, 0, bytes.Length);
            return bytes;
        }
    }
}
