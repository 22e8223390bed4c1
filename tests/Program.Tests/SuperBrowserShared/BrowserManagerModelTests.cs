/*
 * Drives BrowserManagerModel against a browser.exe copied in as the only core. The tests open
 * profiles by id and duplicate number, find and list them, read a debug port, close one, all, or
 * all across VPN services, clear user data, and check that a browser whose process dies is
 * dropped. The model keeps static state, so each test points the SuperBrowserAppInfo roots at a
 * new temporary folder, resets XToolStatus and initialises TaskHelpers before launching. The
 * collection attribute keeps these tests from running alongside others that set the same roots.
 * One test uses reflection to reach the private start-wait queue and the close-all wait.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using SuperBrowserCommonShared.Browser;
using SuperBrowserShared.Model;
using Xunit;

namespace Program.Tests.SuperBrowserShared
{
    // (one collection with the other tests that set SuperBrowserAppInfo.Root)
    // BrowserManagerModel launches the browser core stand-in (stubs/BrowserCore, browser.exe, put where the
    // client keeps its cores) for profiles made here, finds, lists, closes and clears them.
    [Collection("SuperBrowserAppInfo")]
    public class BrowserManagerModelTests
    {
        // The browser core stand-in (browser.exe beside the tests) as the one core under root/cores; profiles under root/data.
        internal static void InstallCore(string root)
        {
            // Profiles go under root/data and the core under root/cores/core1. A fresh root per
            // test keeps each test's profiles and cores apart.
            SuperBrowserAppInfo.Root = Path.Combine(root, "data");
            SuperBrowserAppInfo.CoreRoot = Path.Combine(root, "cores");
            Directory.CreateDirectory(Path.Combine(SuperBrowserAppInfo.CoreRoot, "core1"));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "browser.exe"), Path.Combine(SuperBrowserAppInfo.CoreRoot, "core1", "browser.exe"));
        }

        private static bool Wait(Func<bool> done)
        {
            // Polls every 100 ms for up to 150 tries, about 15 seconds. The final call returns one
            // more check, so a condition that turns true on the last try still passes.
            for (int i = 0; i < 150 && !done(); i++) Thread.Sleep(100);
            return done();
        }

        [Fact]
        public void OpensListsFindsClosesAndClearsProfilesThroughTheCore()
        {
            string root = Path.Combine(Path.GetTempPath(), "bm23_" + Guid.NewGuid().ToString("N"));
            SuperBrowserAppInfo.Root = Path.Combine(root, "data");
            SuperBrowserAppInfo.CoreRoot = Path.Combine(root, "cores");
            string core = Path.Combine(SuperBrowserAppInfo.CoreRoot, "core1");
            Directory.CreateDirectory(core);
            XToolStatus.Reset();
            global::SuperBrowserCommonShared.Helpers.TaskHelpers.Init(false);
            BrowserManagerModel.Init();

            // no core installed: the launch fails with its toast
            Assert.False(BrowserManagerModel.OpenWebBrowser("7100", REBundle.BrowserRunType, new StarBrowseInfo { UserDataPath = "7100" }));
            // With core1 still empty, the open must fail and the last toast shown must be PI005.
            Assert.Equal("PI005", BrowserManageProgressModel.Toasts.Last());

            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "browser.exe"), Path.Combine(core, "browser.exe"));
            // The first open passes a start URL and the second passes none; both must launch.
            Assert.True(BrowserManagerModel.OpenWebBrowser("7101", REBundle.BrowserRunType, new StarBrowseInfo("about:blank") { UserDataPath = "7101" }));
            Assert.True(BrowserManagerModel.OpenWebBrowser("7102", REBundle.BrowserRunType, new StarBrowseInfo { UserDataPath = "7102" }));
            var ids = new[] { "7101", "7102" };
            // The test polls for a pid on each profile, and ?. covers a profile that is not found
            // yet.
            Assert.True(Wait(() => ids.All(id => BrowserManagerModel.FindBrowserProfile(id, 0)?.Pid > 0)));
            Assert.Subset(BrowserManagerModel.GetAllBorwserIds().ToHashSet(), ids.ToHashSet());

            // The debug port is polled at the DevTools /json/version address until the core
            // answers.
            int port = BrowserManagerModel.FindBrowserDebuggPortById("7102", 0);
            string version = null;
            Assert.True(Wait(() => { try { version = new WebClient().DownloadString($"http://127.0.0.1:{port}/json/version"); return true; } catch (WebException) { return false; } }));
            // The reply should name the profile's own data folder under UserDataRoot. JSON escapes
            // backslashes as pairs, so they are collapsed first to let a Windows path match.
            Assert.Contains(Path.Combine(SuperBrowserAppInfo.UserDataRoot, "7102"), version.Replace("\\\\", "\\"));

            // a second duplicate of 7101: closing it leaves the first one running
            Assert.True(BrowserManagerModel.OpenWebBrowser("7101", REBundle.BrowserRunType, new StarBrowseInfo { UserDataPath = "7101" }, 1));
            Assert.True(Wait(() => BrowserManagerModel.FindBrowserProfile("7101", 1)?.Pid > 0));
            BrowserManagerModel.CloseWebBrowser("7101", 1);
            Assert.True(Wait(() => BrowserManagerModel.FindBrowserProfile("7101", 1) == null));
            Assert.NotNull(BrowserManagerModel.FindBrowserProfile("7101", 0));
            // its saved state goes with it; the first one's stays
            Func<string[]> saved = () => Newtonsoft.Json.Linq.JArray.Parse(BrowserManageProgressModel.GetSavedStates() ?? "[]").Select(it => it["browserId"] + "_" + it["duplicate"]).ToArray();
            Assert.True(Wait(() => !saved().Contains("7101_1")));
            Assert.Contains("7101_0", saved());

            BrowserManagerModel.CloseWebBrowser("7101", 0);
            Assert.True(Wait(() => BrowserManagerModel.FindBrowserProfile("7101", 0) == null));
            Assert.NotNull(BrowserManagerModel.FindBrowserProfile("7102", 0));

            string data = Path.Combine(SuperBrowserAppInfo.UserDataRoot, "7102");
            Assert.True(Directory.Exists(Path.Combine(data, "Default")));
            // Clearing the running 7102 is expected to succeed with status "scripts  5" and to
            // remove the Default folder the core created.
            Assert.True(BrowserManagerModel.ClearBrowserUserData("7102", 0, true, out string status));
            Assert.Equal("scripts  5", status);
            Assert.False(Directory.Exists(Path.Combine(data, "Default")));

            // the workbench opens beside it; close all ends both
            Assert.True(BrowserManagerModel.OpenWorkbench());
            // The workbench is tracked as profile id "-1", duplicate 0, and CloseAllWebBrowser(0)
            // must end it along with 7102.
            Assert.True(Wait(() => BrowserManagerModel.FindBrowserProfile("-1", 0)?.Pid > 0));
            BrowserManagerModel.CloseAllWebBrowser(0);
            Assert.True(Wait(() => BrowserManagerModel.FindBrowserProfile("-1", 0) == null && BrowserManagerModel.FindBrowserProfile("7102", 0) == null));

            // a browser that dies is noticed and dropped
            Assert.True(BrowserManagerModel.OpenWebBrowser("7102", REBundle.BrowserRunType, new StarBrowseInfo { UserDataPath = "7102" }));
            Assert.True(Wait(() => BrowserManagerModel.FindBrowserProfile("7102", 0)?.Pid > 0));
            // The process is killed outside the model with no close call, so only the model's own
            // watch on the process can remove the profile.
            System.Diagnostics.Process.GetProcessById((int)BrowserManagerModel.FindBrowserProfile("7102", 0).Pid).Kill();
            Assert.True(Wait(() => BrowserManagerModel.FindBrowserProfile("7102", 0) == null));
            // Neither test id may remain in the model's list of browsers.
            Assert.Empty(BrowserManagerModel.GetAllBorwserIds().Intersect(ids));

            // close all with VPN ends the browsers of every service
            ServiceManager.StartService("vpn-a", null);
            ServiceManager.StartService("vpn-b", null);
            Assert.True(BrowserManagerModel.OpenWebBrowser("7101", REBundle.BrowserRunType, new StarBrowseInfo { UserDataPath = "7101", VPNUnique = "vpn-a" }));
            Assert.True(BrowserManagerModel.OpenWebBrowser("7102", REBundle.BrowserRunType, new StarBrowseInfo { UserDataPath = "7102", VPNUnique = "vpn-b" }));
            Assert.True(Wait(() => ids.All(id => BrowserManagerModel.FindBrowserProfile(id, 0)?.Pid > 0)));
            BrowserManagerModel.CloseAllWebBrowser(0, true);
            Assert.True(Wait(() => ids.All(id => BrowserManagerModel.FindBrowserProfile(id, 0) == null)));
        }

        // An open that the full start-wait queue refuses fails and leaves no queue entry, so the profile opens later;
        // the close-all wait looks queued opens up by id and duplicate and waits until their browser exits.
        [Fact]
        public void ARefusedOpenLeavesNoQueueEntry_AndTheCloseAllWaitWaitsForAQueuedBrowser()
        {
            InstallCore(Path.Combine(Path.GetTempPath(), "bm18_" + Guid.NewGuid().ToString("N")));
            XToolStatus.Reset();
            global::SuperBrowserCommonShared.Helpers.TaskHelpers.Init(false);
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
            // The private waitBrowserQueue list is read by reflection and locked around each
            // change made to it here.
            var waitQueue = (System.Collections.Generic.List<BrowserProgress.BrowserProfile>)typeof(BrowserManagerModel).GetField("waitBrowserQueue", flags).GetValue(null);
            // Twenty-one placeholder profiles fill the queue, a count at which the next open is
            // expected to be refused.
            var running = Enumerable.Range(0, 21).Select(i => new BrowserProgress.BrowserProfile("x" + i, REBundle.BrowserRunType, null)).ToArray();
            lock (waitQueue) waitQueue.AddRange(running);
            try
            {
                Assert.False(BrowserManagerModel.OpenWebBrowser("7131", REBundle.BrowserRunType, new StarBrowseInfo { UserDataPath = "7131" }));
            }
            finally
            {
                // The finally block removes exactly those placeholders even if the assert fails,
                // leaving the queue as it was for the retry below.
                lock (waitQueue) waitQueue.RemoveAll(running.Contains);
            }
            // A refused open must leave no profile behind, so the same id opens normally straight
            // after.
            Assert.Null(BrowserManagerModel.FindBrowserProfile("7131", 0));
            Assert.True(BrowserManagerModel.OpenWebBrowser("7131", REBundle.BrowserRunType, new StarBrowseInfo { UserDataPath = "7131" }));
            Assert.True(Wait(() => BrowserManagerModel.FindBrowserProfile("7131", 0)?.Pid > 0));

            // The private static wait runs on a task. Still running after one second shows it
            // waits while 7131 is up, and it must end within 15 seconds once 7131 is closed.
            var wait = System.Threading.Tasks.Task.Run(() => typeof(BrowserManagerModel).GetMethod("WaitAndClearBrowserOpenTaskExit", flags).Invoke(null, null));
            Assert.False(wait.Wait(1000));
            BrowserManagerModel.CloseWebBrowser("7131", 0);
            Assert.True(wait.Wait(15000));
            Assert.Null(BrowserManagerModel.FindBrowserProfile("7131", 0));
        }

        // A profile with a proxy gets its channel started at launch (the core is told its endpoint), stopped when it exits
        [Fact]
        public void LaunchStartsTheProfilesProxyChannelAndItsExitStopsIt()
        {
            string root = Path.Combine(Path.GetTempPath(), "bm21_" + Guid.NewGuid().ToString("N"));
            InstallCore(root);
            XToolStatus.Reset();
            global::SuperBrowserCommonShared.Helpers.TaskHelpers.Init(false);
            // The proxy's ip and port are expected back from GetStartUpUri under scheme http, and
            // an HttpProxyChannel must be registered under the browser id.
            var info = new StarBrowseInfo { UserDataPath = "7121", ProxyInfo = Newtonsoft.Json.Linq.JObject.Parse("{\"proxy_type\":\"p\",\"ip\":\"127.0.0.9\",\"port\":3129}") };
            Assert.True(BrowserManagerModel.OpenWebBrowser("7121", REBundle.BrowserRunType, info));
            var uri = global::SuperBrowserShared.Model.NetChannel.NetChannelManager.GetStartUpUri("7121");
            Assert.Equal(("http", "127.0.0.9", 3129), (uri.Scheme, uri.Ip, uri.Port));
            Func<object> channel = () => global::SuperBrowserShared.Model.NetChannel.NetChannelManager.FindNetChannel("7121", typeof(global::SuperBrowserShared.Model.NetChannel.Channel.HttpProxyChannel));
            Assert.NotNull(channel());
            Assert.True(Wait(() => BrowserManagerModel.FindBrowserProfile("7121", 0)?.Pid > 0));
            BrowserManagerModel.CloseWebBrowser("7121", 0);
            // The channel lookup is polled until it returns null, because the channel must stop
            // once the browser has exited.
            Assert.True(Wait(() => channel() == null));
        }
    }
}
