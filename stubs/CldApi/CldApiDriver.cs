// Stand-in only: plays the kernel filter for the connected sync roots (Linux has no hook on open or read).
// Each call raises the callback the provider registered for the request, then waits, with a time-out, for
// the provider's replies through CfExecute, and applies them to the user folder as the filter would.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace Vanara.PInvoke
{
    public static partial class CldApi
    {
        /// <summary>How long the driver waits for the provider's reply to a request (60 seconds, as the filter does).</summary>
        public static TimeSpan CfDriverTimeout = TimeSpan.FromSeconds(60);

        /// <summary>One raised request and what its replies brought.</summary>
        private class Request
        {
            public string Path;
            public long Offset, Length, Size;
            public byte[] Data;
            public long Received;
            public NTStatus Status = NTStatus.STATUS_SUCCESS;
            public readonly TaskCompletionSource<bool> Done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        }

        private static readonly ConcurrentDictionary<long, Request> requests = new ConcurrentDictionary<long, Request>();

        /// <summary>Lists a folder: FETCH_PLACEHOLDERS; the placeholders sent back are created in it.</summary>
        public static void CfDriverListFolder(string folder) =>
            Wait(Raise(CF_CALLBACK_TYPE.CF_CALLBACK_TYPE_FETCH_PLACEHOLDERS, folder, new CF_CALLBACK_PARAMETERS()), "listing");

        /// <summary>Reads a byte range of a placeholder: FETCH_DATA; returns the bytes sent back, or fails as the request did.</summary>
        public static byte[] CfDriverRead(string path, long offset, long length)
        {
            var p = new CF_CALLBACK_PARAMETERS { FetchData = new CF_CALLBACK_PARAMETERS.FETCHDATA { RequiredFileOffset = offset, RequiredLength = length } };
            var r = Raise(CF_CALLBACK_TYPE.CF_CALLBACK_TYPE_FETCH_DATA, path, p, offset, length);
            Wait(r, "data");
            // A failed or cancelled request fails the read, as the reading process would see it.
            if (r.Status != NTStatus.STATUS_SUCCESS) throw new IOException($"Reading {path} failed: {r.Status}.");
            Array.Resize(ref r.Data, (int)r.Received);
            return r.Data;
        }

        /// <summary>Validates a byte range of a placeholder: VALIDATE_DATA, answered with ACK_DATA.</summary>
        public static NTStatus CfDriverValidate(string path, long offset, long length)
        {
            var p = new CF_CALLBACK_PARAMETERS { ValidateData = new CF_CALLBACK_PARAMETERS.VALIDATEDATA { RequiredFileOffset = offset, RequiredLength = length } };
            var r = Raise(CF_CALLBACK_TYPE.CF_CALLBACK_TYPE_VALIDATE_DATA, path, p);
            Wait(r, "validation");
            return r.Status;
        }

        /// <summary>Deletes an item: NOTIFY_DELETE; on ACK_DELETE with success it goes, then NOTIFY_DELETE_COMPLETION.</summary>
        public static NTStatus CfDriverDelete(string path)
        {
            var p = new CF_CALLBACK_PARAMETERS { Delete = new CF_CALLBACK_PARAMETERS.DELETE { Flags = Directory.Exists(path) ? CF_CALLBACK_DELETE_FLAGS.CF_CALLBACK_DELETE_FLAG_IS_DIRECTORY : 0 } };
            var r = Raise(CF_CALLBACK_TYPE.CF_CALLBACK_TYPE_NOTIFY_DELETE, path, p);
            Wait(r, "delete acknowledgement");
            if (r.Status != NTStatus.STATUS_SUCCESS) return r.Status;
            if (Directory.Exists(path)) Directory.Delete(path, true); else File.Delete(path);
            MoveRecords(path, null);
            Raise(CF_CALLBACK_TYPE.CF_CALLBACK_TYPE_NOTIFY_DELETE_COMPLETION, path, p);
            return r.Status;
        }

        /// <summary>Renames an item: NOTIFY_RENAME; on ACK_RENAME with success it moves, then NOTIFY_RENAME_COMPLETION.</summary>
        public static NTStatus CfDriverRename(string path, string newPath)
        {
            var p = new CF_CALLBACK_PARAMETERS { Rename = new CF_CALLBACK_PARAMETERS.RENAME { TargetPath = newPath, Flags = Directory.Exists(path) ? CF_CALLBACK_RENAME_FLAGS.CF_CALLBACK_RENAME_FLAG_IS_DIRECTORY : 0 } };
            var r = Raise(CF_CALLBACK_TYPE.CF_CALLBACK_TYPE_NOTIFY_RENAME, path, p);
            Wait(r, "rename acknowledgement");
            if (r.Status != NTStatus.STATUS_SUCCESS) return r.Status;
            // The records move first, so the item is never seen under its new name without them.
            MoveRecords(path, newPath);
            if (Directory.Exists(path)) Directory.Move(path, newPath); else File.Move(path, newPath);
            Raise(CF_CALLBACK_TYPE.CF_CALLBACK_TYPE_NOTIFY_RENAME_COMPLETION, path, p);
            return r.Status;
        }

        /// <summary>Dehydrates a file: NOTIFY_DEHYDRATE; on ACK_DEHYDRATE with success it is partial again, then NOTIFY_DEHYDRATE_COMPLETION.</summary>
        public static NTStatus CfDriverDehydrate(string path)
        {
            var r = Raise(CF_CALLBACK_TYPE.CF_CALLBACK_TYPE_NOTIFY_DEHYDRATE, path, new CF_CALLBACK_PARAMETERS());
            Wait(r, "dehydrate acknowledgement");
            if (r.Status != NTStatus.STATUS_SUCCESS) return r.Status;
            if (Record(path) is PlaceholderRecord record) record.Partial = true;
            var written = File.GetLastWriteTimeUtc(path);
            File.WriteAllBytes(path, new byte[0]);
            File.SetLastWriteTimeUtc(path, written);
            Raise(CF_CALLBACK_TYPE.CF_CALLBACK_TYPE_NOTIFY_DEHYDRATE_COMPLETION, path, new CF_CALLBACK_PARAMETERS());
            return r.Status;
        }

        /// <summary>A handle on the file was opened: NOTIFY_FILE_OPEN_COMPLETION (no reply).</summary>
        public static void CfDriverOpen(string path) =>
            Raise(CF_CALLBACK_TYPE.CF_CALLBACK_TYPE_NOTIFY_FILE_OPEN_COMPLETION, path, new CF_CALLBACK_PARAMETERS());

        /// <summary>The handle was closed, after writing when modified: NOTIFY_FILE_CLOSE_COMPLETION (no reply).</summary>
        public static void CfDriverClose(string path, bool modified) =>
            Raise(CF_CALLBACK_TYPE.CF_CALLBACK_TYPE_NOTIFY_FILE_CLOSE_COMPLETION, path, new CF_CALLBACK_PARAMETERS
            {
                Close = new CF_CALLBACK_PARAMETERS.CLOSECOMPLETION { Flags = modified ? CF_CALLBACK_CLOSE_COMPLETION_FLAGS.CF_CALLBACK_CLOSE_COMPLETION_FLAG_MODIFIED : 0 }
            });

        /// <summary>Calls the callback of the sync root holding the path with the request's keys, identity and size.</summary>
        private static Request Raise(CF_CALLBACK_TYPE type, string path, CF_CALLBACK_PARAMETERS parameters, long offset = 0, long length = 0)
        {
            path = Path.GetFullPath(path);
            foreach (var c in connections)
            {
                var root = c.Value.Root.TrimEnd(Path.DirectorySeparatorChar);
                if (path != root && !path.StartsWith(root + Path.DirectorySeparatorChar)) continue;
                var callback = Array.Find(c.Value.Callbacks, e => e.Type == type).Callback;
                if (callback == null) throw new InvalidOperationException($"No callback for {type} on {root}.");
                var key = Interlocked.Increment(ref nextKey);
                var request = new Request { Path = path, Offset = offset, Length = length, Data = new byte[length] };
                requests[key] = request;
                var record = Record(path);
                var identity = record?.Identity ?? new byte[0];
                var pin = GCHandle.Alloc(identity, GCHandleType.Pinned);
                var info = new CF_CALLBACK_INFO
                {
                    StructSize = (uint)Marshal.SizeOf<CF_CALLBACK_INFO>(),
                    ConnectionKey = new CF_CONNECTION_KEY { Handle = c.Key },
                    VolumeDosName = "",
                    NormalizedPath = path,
                    TransferKey = key,
                    RequestKey = key,
                    FileIdentity = identity.Length == 0 ? IntPtr.Zero : pin.AddrOfPinnedObject(),
                    FileIdentityLength = (uint)identity.Length,
                    FileSize = record != null && record.Partial ? record.Size : File.Exists(path) ? new FileInfo(path).Length : 0,
                };
                // Released with the request (a notice without reply keeps it): the provider copies it on its own thread.
                request.Done.Task.ContinueWith(_ => pin.Free());
                request.Size = info.FileSize;
                callback(in info, in parameters);
                return request;
            }
            throw new InvalidOperationException($"{path} is in no connected sync root.");
        }

        private static void Wait(Request request, string what)
        {
            if (!request.Done.Task.Wait(CfDriverTimeout))
                throw new TimeoutException($"No {what} for {request.Path} within {CfDriverTimeout}.");
        }

        /// <summary>Applies a provider's reply to the request it answers.</summary>
        private static unsafe void Complete(in CF_OPERATION_INFO info, ref CF_OPERATION_PARAMETERS p)
        {
            if (!requests.TryGetValue(info.RequestKey != 0 ? info.RequestKey : info.TransferKey, out var r)) return;
            switch (info.Type)
            {
                case CF_OPERATION_TYPE.CF_OPERATION_TYPE_TRANSFER_PLACEHOLDERS:
                    var t = p.TransferPlaceholders;
                    if (t.CompletionStatus == NTStatus.STATUS_SUCCESS && t.PlaceholderCount > 0)
                    {
                        var entries = new CF_PLACEHOLDER_CREATE_INFO[t.PlaceholderCount];
                        for (var i = 0; i < entries.Length; i++)
                            entries[i] = ((CF_PLACEHOLDER_CREATE_INFO*)t.PlaceholderArray)[i];
                        CfCreatePlaceholders(r.Path, entries, t.PlaceholderCount, CF_CREATE_FLAGS.CF_CREATE_FLAG_NONE, out p.TransferPlaceholders.EntriesProcessed);
                    }
                    r.Status = t.CompletionStatus;
                    if (t.CompletionStatus != NTStatus.STATUS_SUCCESS || t.Flags.HasFlag(CF_OPERATION_TRANSFER_PLACEHOLDERS_FLAGS.CF_OPERATION_TRANSFER_PLACEHOLDERS_FLAG_DISABLE_ON_DEMAND_POPULATION))
                        Finish(info, r);
                    break;
                case CF_OPERATION_TYPE.CF_OPERATION_TYPE_TRANSFER_DATA:
                    var d = p.TransferData;
                    r.Status = d.CompletionStatus;
                    if (d.CompletionStatus != NTStatus.STATUS_SUCCESS || d.Offset < r.Offset || d.Offset + d.Length > r.Offset + r.Length)
                    {
                        if (r.Status == NTStatus.STATUS_SUCCESS) r.Status = NTStatus.STATUS_INVALID_PARAMETER;
                        Finish(info, r);
                        break;
                    }
                    Marshal.Copy(d.Buffer, r.Data, (int)(d.Offset - r.Offset), (int)d.Length);
                    // The filter writes the data into the placeholder, keeping its times; one covering the whole file is hydrated.
                    var written = File.GetLastWriteTimeUtc(r.Path);
                    using (var file = new FileStream(r.Path, FileMode.Open, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete))
                    {
                        file.Seek(d.Offset, SeekOrigin.Begin);
                        file.Write(r.Data, (int)(d.Offset - r.Offset), (int)d.Length);
                    }
                    File.SetLastWriteTimeUtc(r.Path, written);
                    // A range running past the end of the file is complete at the end of the file.
                    if ((r.Received += d.Length) < Math.Min(r.Length, r.Size - r.Offset)) break;
                    if (r.Offset == 0 && Record(r.Path) is PlaceholderRecord hydrated && r.Length >= hydrated.Size) hydrated.Partial = false;
                    Finish(info, r);
                    break;
                case CF_OPERATION_TYPE.CF_OPERATION_TYPE_ACK_DATA:
                    r.Status = p.AckData.CompletionStatus;
                    Finish(info, r);
                    break;
                case CF_OPERATION_TYPE.CF_OPERATION_TYPE_ACK_DEHYDRATE:
                    r.Status = p.AckDehydrate.CompletionStatus;
                    Finish(info, r);
                    break;
                case CF_OPERATION_TYPE.CF_OPERATION_TYPE_ACK_DELETE:
                case CF_OPERATION_TYPE.CF_OPERATION_TYPE_ACK_RENAME:
                    // In cfapi.h these acks share the union's first fields (Flags, CompletionStatus) with TRANSFER_DATA.
                    r.Status = p.TransferData.CompletionStatus;
                    Finish(info, r);
                    break;
            }
        }

        private static void Finish(in CF_OPERATION_INFO info, Request r)
        {
            requests.TryRemove(info.RequestKey != 0 ? info.RequestKey : info.TransferKey, out _);
            r.Done.TrySetResult(true);
        }
    }
}
