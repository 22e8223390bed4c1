using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Vanara.PInvoke;
using static Vanara.PInvoke.CldApi;

namespace VirtualFile.Windows.Context
{
    internal partial class ResultContext
    {
        /// <summary>
        /// The parameter block of the replies; each reply overwrites it.
        /// </summary>
        protected CF_OPERATION_PARAMETERS opParam;

        /// <summary>
        /// The operation a status reply (ReportStatus) is sent as.
        /// </summary>
        protected CF_OPERATION_TYPE operationType = CF_OPERATION_TYPE.CF_OPERATION_TYPE_TRANSFER_DATA;

        /// <summary>
        /// Paths with an open filter request, and the context serving each.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ResultContext> transfers =
            new ConcurrentDictionary<string, ResultContext>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Paths this context serves, in the order they were added.
        /// </summary>
        private readonly List<string> paths = new List<string>();

        /// <summary>
        /// The local file opened by OpenSourceForReadAsync.
        /// </summary>
        protected Stream Source;

        internal ResultContext()
        {
        }

        /// <summary>
        /// Most placeholders one TRANSFER_PLACEHOLDERS reply may carry.
        /// </summary>
        internal uint WIN10_MAX_ENUM_ENTRIES_COUNT => 100;

        internal int Count
        {
            get { lock (paths) return paths.Count; }
        }

        internal void Add(string path)
        {
            lock (paths) paths.Add(path);
            transfers[path] = this;
        }

        internal void Remove(string path)
        {
            lock (paths) paths.Remove(path);
            EndTransfer(path, this);
            CloseSourceWhenIdle();
        }

        internal void Remove(int index, int count)
        {
            List<string> removed;
            lock (paths)
            {
                if (index < 0 || count <= 0 || index >= paths.Count) return;
                count = Math.Min(count, paths.Count - index);
                removed = paths.GetRange(index, count);
                paths.RemoveRange(index, count);
            }
            foreach (var path in removed)
                EndTransfer(path, this);
            CloseSourceWhenIdle();
        }

        internal void Clear()
        {
            Remove(0, int.MaxValue);
        }

        /// <summary>
        /// Opens the local file for reading; its size must be the one the request gave.
        /// </summary>
        internal Task OpenSourceForReadAsync(string filePath, long fileSize, int bufferSize = 4096)
        {
            Source?.Dispose();
            Source = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete, bufferSize, useAsync: true);
            if (Source.Length != fileSize)
                throw new IOException($"{filePath}: {Source.Length} bytes on disk, {fileSize} expected.");
            return Task.CompletedTask;
        }

        /// <summary>
        /// Reports the transfer as complete at the given size.
        /// </summary>
        internal void ReportProgress(long completed)
        {
            ReportProgress(completed, completed);
        }

        public Task SetResultAsync()
        {
            ReportStatus(this.opParam, operationType);
            return Task.CompletedTask;
        }

        protected static void ThrowIfFailed(NTStatus status)
        {
            if (status != NTStatus.STATUS_SUCCESS)
                ThrowIfFailed((HRESULT)status);
        }

        internal static bool IsInTransfer(string path)
        {
            return path != null && transfers.ContainsKey(path);
        }

        /// <summary>
        /// Ends the open request for the path with the status; false when none is open.
        /// </summary>
        internal static bool CancelTransfer(string path, uint code)
        {
            if (path == null || !transfers.TryRemove(path, out var context))
                return false;
            lock (context.paths) context.paths.Remove(path);
            context.ReportStatus("Cancelled", code);
            return true;
        }

        /// <summary>
        /// Forgets the open request for the path (of any context when owner is null).
        /// </summary>
        internal static void EndTransfer(string path, ResultContext owner = null)
        {
            if (path == null) return;
            if (owner == null)
                transfers.TryRemove(path, out _);
            else
                ((ICollection<KeyValuePair<string, ResultContext>>)transfers).Remove(new KeyValuePair<string, ResultContext>(path, owner));
        }

        private void CloseSourceWhenIdle()
        {
            if (Count == 0 && Source != null)
            {
                Source.Dispose();
                Source = null;
            }
        }
    }
}
