using System;
using SuperBrowserShared.Native;

namespace SuperBrowserShared.Model.EnvironmentCheck
{
    /// <summary>
    /// The environment check's work on this machine, through the host's tools (NativeIMP.Tools).
    /// </summary>
    public static class JobPublic
    {
        public static SystemInfo GetSystemInfo()
        {
            return NativeIMP.Tools.GetSystemInfo();
        }

        /// <summary>Gives back the client's unused memory, then takes a new snapshot.</summary>
        public static SystemInfo OptimizeSystem()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            return GetSystemInfo();
        }
    }
}
