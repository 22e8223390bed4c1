using System;
using System.Diagnostics;
using System.Linq;
using SuperBrowserCommonShared.Helpers;

namespace SuperBrowserShared.Util
{
    public static class ProcessUtil
    {
        /// <summary>
        /// Ties the process to the client: it is killed when the client exits.
        /// </summary>
        public static void BindProcessToJob(Process process)
        {
            AppDomain.CurrentDomain.ProcessExit += (s, e) =>
            {
                try { process.Kill(); } catch (Exception) { }
            };
        }

        /// <summary>
        /// Kills the process and every process under it.
        /// </summary>
        public static void KillAllChildProcessWithPid(int pid)
        {
            var parents = ProcessHelpers.GetParentProcessMap();
            foreach (var child in parents.Where(p => p.Value == pid).Select(p => p.Key))
            {
                KillAllChildProcessWithPid(child);
            }
            try { Process.GetProcessById(pid).Kill(); } catch (Exception) { }
        }
    }
}
