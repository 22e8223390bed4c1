/*
 * Keeps, for each registered root process id, a list of its live descendant processes, refreshed
 * by a background loop. Callers register a root, read its latest list and later unregister it.
 * sProcessTreeMap is shared between callers and the loop and is locked on every access.
 * sProcessMap caches Process objects across scans.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using SuperBrowserCommonShared.Helpers;

namespace SuperBrowserCommonShared.Trailer
{
    public class ProcessTreeTrailer
    {
        static ProcessTreeTrailer()
        {
            ProcessTreeTrailer.sProcessTreeMap = new Dictionary<int, List<Process>>();
            sProcessMap = new Dictionary<int, Process>();
            // The loop starts on first use of any member of this class. Its condition always
            // returns true, so nothing here stops it.
            TaskHelpers.RunLoop(() =>
            {
                TrailerProcess();
                return 0;
            }, () => true, 1000, "", true);
        }

        private static readonly Dictionary<int, List<Process>> sProcessTreeMap;
        private static readonly Dictionary<int, Process> sProcessMap;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddTrailerProcessMainId(int id)
        {
            lock (sProcessTreeMap)
            {
                if (!sProcessTreeMap.ContainsKey(id))
                    sProcessTreeMap[id] = new List<Process>();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveTrailerProcessMainId(int id)
        {
            lock (sProcessTreeMap)
            {
                sProcessTreeMap.Remove(id);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Process> GetProcessList(int id)
        {
            lock (sProcessTreeMap)
            {
                // Null means the id is not registered. A scan stores a new list instead of
                // changing the old one, so a returned list is not altered by later scans.
                if (!sProcessTreeMap.ContainsKey(id))
                    return null;

                return sProcessTreeMap[id];
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void TrailerProcess()
        {
            List<int> mainIds;
            lock (sProcessTreeMap)
            {
                // Keys are copied under the lock so the scan runs unlocked.
                mainIds = sProcessTreeMap.Keys.ToList();
            }
            if (mainIds.Count == 0)
                return;

            // Each main id gets a new list of every live descendant, found breadth first from the
            // parent ids; Process objects are reused from sProcessMap while alive.
            Dictionary<int, int> parents = ProcessHelpers.GetParentProcessMap();
            foreach (int mainId in mainIds)
            {
                var tree = new List<Process>();
                var queue = new Queue<int>();
                queue.Enqueue(mainId);
                while (queue.Count > 0)
                {
                    int parent = queue.Dequeue();
                    // Self-parented entries are skipped so they cannot requeue forever. For
                    // example, with parents {200:100, 300:200, 400:100} and root 100, the list
                    // becomes 200, 400, 300; the root itself is not included.
                    foreach (int child in parents.Where(kv => kv.Value == parent && kv.Key != parent).Select(kv => kv.Key).ToList())
                    {
                        Process process = GetProcess(child);
                        // Contains compares references, which works because GetProcess returns the
                        // same cached object for a live id. This check also stops parent cycles.
                        if (process != null && !tree.Contains(process))
                        {
                            tree.Add(process);
                            queue.Enqueue(child);
                        }
                    }
                }
                lock (sProcessTreeMap)
                {
                    // A root removed during the scan stays removed.
                    if (sProcessTreeMap.ContainsKey(mainId))
                        sProcessTreeMap[mainId] = tree;
                }
            }
        }

        private static Process GetProcess(int id)
        {
            lock (sProcessMap)
            {
                if (sProcessMap.TryGetValue(id, out Process cached) && !cached.HasExited)
                    return cached;
                sProcessMap.Remove(id);
                try
                {
                    // GetProcessById throws ArgumentException when no process has that id, so an
                    // exited id yields null and stays out of the cache.
                    return sProcessMap[id] = Process.GetProcessById(id);
                }
                catch (ArgumentException)
                {
                    return null;
                }
            }
        }
    }
}
