/*
 * Gives each remote item path its own single-holder semaphore in a process-wide map. EnterAsync
 * waits on it and Exit releases it, so writes to one path run one at a time.
 */
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace VirtualFile.Windows.Remote
{
    /// <summary>
    /// The lock of one remote item path, held while the item is written.
    /// </summary>
    public class ReaderWriterRecursiveLock
    {
        private static readonly ConcurrentDictionary<string, ReaderWriterRecursiveLock> locks = new ConcurrentDictionary<string, ReaderWriterRecursiveLock>();
        private readonly SemaphoreSlim semaphore = new SemaphoreSlim(1, 1);

        public static async Task<ReaderWriterRecursiveLock> EnterAsync(string itemPath)
        {
            // On a race GetOrAdd may build a spare instance, but every caller gets the one kept in
            // the map.
            var l = locks.GetOrAdd(itemPath, _ => new ReaderWriterRecursiveLock());
            await l.semaphore.WaitAsync();
            return l;
        }

        public void Exit() => semaphore.Release();
    }
}
