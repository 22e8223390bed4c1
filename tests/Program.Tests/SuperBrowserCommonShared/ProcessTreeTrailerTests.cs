using System.Diagnostics;
using System.Linq;
using System.Threading;
using SuperBrowserCommonShared.Helpers;
using SuperBrowserCommonShared.Trailer;
using Xunit;

namespace Program.Tests.SuperBrowserCommonShared
{
    [Collection("SuperBrowserCommonShared serial")]
    public class ProcessTreeTrailerTests
    {
        [Fact]
        public void TrailerFollowsTheChildrenOfAMainProcess()
        {
            TaskHelpers.Init(false);
            var shell = Process.Start(new ProcessStartInfo("/bin/sh", "-c \"sleep 30 & sleep 30 & wait\"") { UseShellExecute = false });
            try
            {
                ProcessTreeTrailer.AddTrailerProcessMainId(shell.Id);
                int children = 0;
                for (int i = 0; i < 100 && children < 2; i++)
                {
                    Thread.Sleep(100);
                    children = ProcessTreeTrailer.GetProcessList(shell.Id).Count(p => p.ProcessName == "sleep");
                }

                Assert.Equal(2, children);
                ProcessTreeTrailer.RemoveTrailerProcessMainId(shell.Id);
                Assert.Null(ProcessTreeTrailer.GetProcessList(shell.Id));
            }
            finally
            {
                foreach (var p in Process.GetProcessesByName("sleep"))
                {
                    try { if (ProcessHelpers.GetParentProcessMap().TryGetValue(p.Id, out int parent) && parent == shell.Id) p.Kill(); } catch { }
                }
                // The shell ends by itself once its children are killed.
                try { shell.Kill(); } catch (System.InvalidOperationException) { }
            }
        }
    }
}
