using System.Diagnostics;
using SuperBrowserShared.Util;

namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// Ends helper programs by process name (under Mono every mono program is named mono-sgen, so this finds none there).
    /// </summary>
    public static class StartTool
    {
        public static void KillProcessAndChildrenByName(string name)
        {
            foreach (var process in Process.GetProcessesByName(name))
            {
                ProcessUtil.KillAllChildProcessWithPid(process.Id);
            }
        }
    }
}
