using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SuperBrowserCommonShared.Browser;
using Xunit;

namespace Program.Tests.SuperBrowserCommonShared
{
    public class BrowserTests
    {
        [Fact]
        public void LaunchPlanWithAFailingStepReportsProgressAndDependencies()
        {
            var progress = new List<int>();
            var steps = new List<BrowserTaskInfo>();
            Action<int> report = p => { lock (progress) progress.Add(p); };
            // All steps share one progress callback and one step list; core depends on the "proxy"
            // tag.
            var proxy = new BrowserTaskInfo(report, steps, t => { }, "proxy");
            var cookies = new BrowserTaskInfo(report, steps, t => throw new InvalidOperationException("no cookies"), "cookies");
            var core = new BrowserTaskInfo(report, steps, t => { }, "core", new List<string> { "proxy" });
            steps.AddRange(new[] { proxy, cookies, core });

            proxy.Run().Wait();
            // One of three steps is finished: 1/3 gives 33.
            Assert.Equal(new[] { 33 }, progress);

            // The step that throws adds no progress entry, but it still counts as finished.
            cookies.Run().Wait();
            Assert.Equal(1, core.WatiTaskByTags(new List<string> { "proxy", "cookies" }));
            core.Run().Wait();

            // Core finishing makes 3 of 3, which gives 100; the failed step reported nothing in
            // between.
            Assert.Equal(new[] { 33, 100 }, progress);
            Assert.True(steps.All(s => s.IsFinish()));
        }

        [Fact]
        public void OpenResultCodesHaveTheirMessages()
        {
            Assert.Equal("成功", StateMsg.GetOpenResultMsg(ResultState.NORMAL));
            Assert.Equal("检测到本地开启VPN，无法正常开启环境", StateMsg.GetOpenResultMsg(ResultState.VPN_IS_OPEN));
            // An unknown code gives an empty string, not an exception.
            Assert.Equal("", StateMsg.GetOpenResultMsg(999));
        }
    }
}
