/*
 * Exercises static helpers of SuperBrowserCommonShared: a folder-based file lock, a named signal
 * passed between threads, the last-info store and the operation log's cost report. The lock test
 * puts a file with the lock's name in the working directory and expects it to survive, while the
 * lock file itself is _lock_<name> inside a temporary folder that is deleted at the end. The
 * folder and signal names carry a GUID so that separate runs don't share them.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Helpers;
using Xunit;

namespace Program.Tests.SuperBrowserCommonShared
{
    public class LockAndLogTests
    {
        [Fact]
        public void FileLockTakenTwiceRunsBothAndRemovesItsOwnFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), "i3lock" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // A file with the lock's own name in the working directory; the check at the end shows
            // the lock leaves it alone and works only inside dir.
            string bystander = Path.Combine(Directory.GetCurrentDirectory(), "i3-lock-bystander");
            File.WriteAllText(bystander, "keep");
            try
            {
                int runs = 0;
                LockHelpers.LockWithFile("i3-lock-bystander", () => runs++, 5, dir);
                LockHelpers.LockWithFile("i3-lock-bystander", () => runs++, 5, dir);

                Assert.Equal(2, runs);
                // Both calls in a row ran, and the lock file is gone from dir after the second.
                Assert.False(File.Exists(Path.Combine(dir, "_lock_i3-lock-bystander")));

                int inside = 0, most = 0;
                // Three tasks take the same lock at once; each action counts itself in while it
                // sleeps 300 ms, and most keeps the highest count seen, so 1 means no two actions
                // overlapped.
                Task.WaitAll(new[] { 0, 1, 2 }.Select(_ => Task.Run(() => LockHelpers.LockWithFile("i3-lock-bystander", () =>
                {
                    most = Math.Max(most, Interlocked.Increment(ref inside));
                    Thread.Sleep(300);
                    Interlocked.Decrement(ref inside);
                }, 5, dir))).ToArray());
                Assert.Equal(1, most);

                // an action that fails, or a lock folder that isn't there, is reported to the caller, not retried for ever
                var failing = Task.Run(() => LockHelpers.LockWithFile("i3-lock-bystander", () => throw new InvalidOperationException("action"), 5, dir));
                Assert.IsType<InvalidOperationException>(Assert.Throws<AggregateException>(() => failing.Wait(5000)).InnerException);
                var nowhere = Task.Run(() => LockHelpers.LockWithFile("i3-lock-bystander", () => runs++, 5, Path.Combine(dir, "missing")));
                Assert.IsType<DirectoryNotFoundException>(Assert.Throws<AggregateException>(() => nowhere.Wait(5000)).InnerException);
                Assert.True(File.Exists(bystander));
                // GetBrowserLock hands back the same object for the same id on each call.
                Assert.Same(LockHelpers.GetBrowserLock("b1"), LockHelpers.GetBrowserLock("b1"));
            }
            finally
            {
                File.Delete(bystander);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void SignalReachesItsWaiter()
        {
            string signal = "i3sig" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var sender = Task.Run(() =>
            {
                // The sender waits 300 ms so that WaiteSignal is already blocked when SetSignal
                // runs, and the JObject has to travel between threads.
                Thread.Sleep(300);
                LockHelpers.SetSignal(signal, new JObject { ["v"] = 7 });
            });

            JObject got = LockHelpers.WaiteSignal(signal, 5000);
            sender.Wait();

            Assert.Equal(7, (int)got["v"]);
        }

        [Fact]
        public void LastInfoIsStoredUnderTheCallersName()
        {
            LastErrorHelper.StoreLastInfo("ErpMasterHelper", LastErrorHelper.LastInfoType.NORMAL, 40320, "boom");

            // Code and message come back joined by a colon, 40320 and boom giving 40320:boom;
            // another LastInfoType under the same name holds nothing.
            Assert.Equal("40320:boom", LastErrorHelper.GetLastInfo("ErpMasterHelper", LastErrorHelper.LastInfoType.NORMAL));
            Assert.Null(LastErrorHelper.GetLastInfo("ErpMasterHelper", LastErrorHelper.LastInfoType.ProxyTag));
        }

        [Fact]
        public void OperationLogReportsTheLatestCostOfARepeatedStep()
        {
            JObject reported = null;
            // ReportCallBack is static; the test swaps it in to catch the reported JObject and
            // ignores the sign.
            OperationLogHelper.ReportCallBack = (obj, sign) => reported = obj;

            OperationLogHelper.AddLog("op-b", "open", 100);
            OperationLogHelper.AddLog("op-b", "open", 150);
            OperationLogHelper.AddLog("op-b", "open", 400);
            OperationLogHelper.Report("op-b", OperationLogHelper.GetSign());

            // Three costs for one step, 100, 150 and 400; the expected "300" is 400 less the first
            // entry's 100, read back as a string.
            Assert.Equal("300", (string)reported["open"]);
        }
    }
}
