/*
 * Hands out at most one FileLock per path at a time. The path is added to a dictionary shared with
 * each FileLock created here, and disposing that FileLock removes the path so a new lock can be
 * taken.
 */
using System.Collections.Concurrent;

namespace VirtualFile.Windows.Engines
{
    internal class SafeFileLock
    {
        private readonly ConcurrentDictionary<string, bool> lockList = new ConcurrentDictionary<string, bool>();
        private readonly VirtualFile.Interface.ILogger logger;

        internal SafeFileLock(VirtualFile.Interface.ILogger logger)
        {
            this.logger = logger;
        }

        internal FileLock GetFileLock(string path)
        {
            // Null while another lock on the path is not yet disposed.
            return lockList.TryAdd(path, true) ? new FileLock(lockList, path, logger) : null;
        }
    }
}
