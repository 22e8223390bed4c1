using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using SuperBrowserCommonShared.Helpers;

namespace SuperBrowserCommonShared.Trailer
{
    /// <summary>
    /// Keeps maps from a process id to its process and child processes, fed by a background loop.
    /// </summary>
    public class ProcessTreeTrailer
    {
        static ProcessTreeTrailer()
        {
            ProcessTreeTrailer.sProcessTreeMap = new Dictionary<int, List<Process>>();
            sProcessMap = new Dictionary<int, Process>();
            // Starts a loop on first use of the type that calls TrailerProcess every 1000 ms. The
            // condition always returns true, so the loop is never told to stop.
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
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveTrailerProcessMainId(int id)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Process> GetProcessList(int id)
        {
            // Locks the tree map because the background loop and callers touch it from different
            // threads.
            lock (sProcessTreeMap)
            {
                if (!sProcessTreeMap.ContainsKey(id))
                    return null;

                // Returns the stored list itself, so callers share it with the loop.
                return sProcessTreeMap[id];
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void TrailerProcess()
        {
        }
    }
}
