using System;
using System.Collections.Concurrent;

namespace VirtualFile.Windows.Engines
{
    /// <summary>
    /// Lock on one path, tracked by an entry in a dictionary that is shared with its owner.
    /// </summary>
    internal class FileLock : IDisposable
    {
        private readonly string userFileSystemPath;
        /// <summary>
        /// The same dictionary instance as the owner's list, so entries written here are visible
        /// across all locks.
        /// </summary>
        private readonly ConcurrentDictionary<string, bool> updateList;
        private readonly VirtualFile.Interface.ILogger logger;

        internal FileLock(ConcurrentDictionary<string, bool> updateList, string userFileSystemPath, VirtualFile.Interface.ILogger logger)
        {

        }

        private bool isDispose;
        public void Dispose()
        {
        }
    }
}
