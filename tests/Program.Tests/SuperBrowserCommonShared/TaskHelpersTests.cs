/*
 * Tests TaskHelpers' repeating loops, its per-tag serial runs and its events that wait for named
 * sub-steps. xUnit builds a new instance for every test, so the constructor's Init(false) runs
 * before each one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using SuperBrowserCommonShared.Helpers;
using Xunit;

namespace Program.Tests.SuperBrowserCommonShared
{
    public class TaskHelpersTests
    {
        public TaskHelpersTests()
        {
            TaskHelpers.Init(false);
        }

        [Fact]
        public void LoopRunsUntilItReturnsNegative()
        {
            int count = 0;
            var done = new ManualResetEventSlim();
            // A positive return keeps the loop running; the third call returns -1 and should be
            // the last.
            TaskHelpers.RunLoop(() =>
            {
                if (Interlocked.Increment(ref count) == 3)
                {
                    done.Set();
                    return -1;
                }
                return 20;
            }, 10, "loop-test", false);

            Assert.True(done.Wait(30000));
            // The 200 ms pause gives a fourth run the chance to happen if -1 did not stop the
            // loop, and count must still be 3.
            Thread.Sleep(200);
            Assert.Equal(3, count);

            // a removed loop falling due does not start the next one before its time
            var watch = Stopwatch.StartNew();
            long ranAt = 0;
            var late = new ManualResetEventSlim();
            TaskHelpers.RunLoop(() => 20, 100, "loop-removed", false);
            // The 100 ms loop falls due first and is removed right after; the 1500 ms loop must
            // still not run before about 1400 ms, the 100 ms margin allowing for timer jitter.
            TaskHelpers.RunLoop(() => { ranAt = watch.ElapsedMilliseconds; late.Set(); return -1; }, 1500, "loop-late", false);
            TaskHelpers.RemoveLoopWithTag("loop-removed");
            Assert.True(late.Wait(30000));
            Assert.True(ranAt >= 1400, $"ran after {ranAt} ms");
        }

        [Fact]
        public void RunSyncRunsOneTagAtATime()
        {
            int running = 0, most = 0;
            // The step does its work synchronously and returns null instead of a Task.
            Func<Task> step = () =>
            {
                int now = Interlocked.Increment(ref running);
                // most keeps the highest number of steps seen running at once. Three runs under
                // the same tag must never overlap, so it stays 1.
                most = Math.Max(most, now);
                Thread.Sleep(50);
                Interlocked.Decrement(ref running);
                return null;
            };

            Task.WaitAll(TaskHelpers.RunSync("same", step), TaskHelpers.RunSync("same", step), TaskHelpers.RunSync("same", step));

            Assert.Equal(1, most);
        }

        [Fact]
        public void EventWaitsForSubStepsAndTimesOutInMilliseconds()
        {
            var fired = new ManualResetEventSlim();
            var ev = TaskHelpers.AddEvent("ev-test", () => fired.Set(), new List<object> { "sub-a" });

            var watch = Stopwatch.StartNew();
            // The timeout is in milliseconds: while sub-a is unfired, Wait(200) must throw well
            // within three seconds.
            Assert.Throws<TimeoutException>(() => ev.Wait(200));
            Assert.True(watch.ElapsedMilliseconds < 3000);

            // Once sub-a is fired the wait is expected to return, and Fire then runs the action
            // given to AddEvent, which sets fired.
            ev.FireTag("sub-a").Wait();
            ev.Wait(2000);
            ev.Fire().Wait();
            Assert.True(fired.Wait(2000));
        }
    }
}
