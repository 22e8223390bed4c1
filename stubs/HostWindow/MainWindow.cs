// Stand-in for the host program's main window (not part of this source), which keeps a run id
// for each browser process it starts. This stand-in starts none, so every process is "not
// ours" (0).
using System.Diagnostics;

namespace WinSuperBrowserShared
{
    public class MainWindow
    {
        public static readonly MainWindow instance = new MainWindow();

        public int GetRunId(Process process)
        {
            return 0;
        }
    }
}
