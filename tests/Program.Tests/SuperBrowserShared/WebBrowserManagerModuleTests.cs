/*
 * Tests the browser-manager module by calling its methods by name with JSON argument arrays
 * through the host inherited from ModuleCallTests. Call returns an outcome carrying either a Value
 * or an Error, while host.Call returns a Promise that is only waited on in the restart case.
 * Results are checked against the open tab list, the shown form, the profile folders, recorded JS
 * callbacks and a local vendor server. The three classes are split by the global state they touch,
 * and module work that ends on the foreground queue is waited for with Drain before any assertion.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CefHost;
using Newtonsoft.Json.Linq;
using RaltaTiaBllRelease;
using RaltaTiaCommonShared.Browser;
using SuperBrowserCommonShared.Browser;
using SuperBrowserShared.Config;
using SuperBrowserShared.Model;
using SuperBrowserShared.Network;
using Xunit;
using ZalteVo.Modules;
using IBrowserDataProvider = RaltaTiaCommonShared.Browser.IBrowserDataProvider;

namespace Program.Tests.SuperBrowserShared
{
    // ZalteVo's browser-manager module, called through the browser host stand-in as a page calls it. Its host's
    // tabs and licence server are stand-ins (stubs/ZalteVoHost); the licence server refuses every seat.
    public class WebBrowserManagerModuleTests : ModuleCallTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts with a freshly
        /// registered module on the inherited host.
        /// </summary>
        public WebBrowserManagerModuleTests()
        {
            host.Register(new WebBrowserManagerModule());
        }

        // Waits until the module's foreground work queued so far has run.
        internal static void Drain()
        {
            // Drain queues the event's Set behind whatever is already queued and relies on the
            // queue running items in order, so the event fires only after the earlier work.
            var done = new ManualResetEventSlim();
            ZalteVo.Task.RunOnForegroundQuene(done.Set);
            // The 10-second limit turns a stuck queue into a failed assertion instead of a hung
            // test run.
            Assert.True(done.Wait(10000));
        }

        // The open tabs as they stand; other test classes open tabs at the same time, under the stand-in's lock.
        internal static FormTagOpeartions.Tab[] Tabs()
        {
            // It locks the same list object the tab code locks, and ToArray copies it, so the LINQ
            // queries in the tests walk a snapshot that concurrent tests cannot change.
            lock (FormTagOpeartions.Tabs)
                return FormTagOpeartions.Tabs.ToArray();
        }

        [Fact]
        public void ManagementTabs_OpenShowAndClose()
        {
            Assert.True((bool)Call("WebBrowserManagerModule", "OpenBrowserManagement", "[0,\"profiles\"]").Value);
            // A second call without the third argument reuses the single BrowserManagement tab, so
            // the tab is asserted once, with the leading-slash path "/groups" appended after
            // "management/".
            Assert.True((bool)Call("WebBrowserManagerModule", "OpenBrowserManagement", "[0,\"/groups\"]").Value);
            Assert.Equal("https://app.profilehub.example/management/groups", Assert.Single(Tabs(), t => t.Key == "BrowserManagement").Url);
            // With true as the third argument a further tab opens instead, giving two tabs with
            // that key.
            Assert.True((bool)Call("WebBrowserManagerModule", "OpenBrowserManagement", "[0,\"members\",true]").Value);
            Assert.Equal(2, Tabs().Count(t => t.Key == "BrowserManagement"));
            // An index of 9 comes back as an Error rather than as a false Value.
            Assert.NotNull(Call("WebBrowserManagerModule", "OpenBrowserManagement", "[9,\"x\"]").Error);

            // The action, message id and callback end up as a JSON object in the hash of the
            // FBrowserManagement tab's URL.
            host.Call("WebBrowserManagerModule", "OpenBrowserManagementNew", "[\"open\",\"m1\",\"cb\"]");
            // This tab gives ReplaceBrowserTag a tab keyed "z27t" to replace.
            FormTagOpeartions.AddTabNotCloseForm(null, "shop", "shop", null, false, "https://shop.example", "z27t");
            // Tracing the assertions below: the "z27t" tab closes, and the shown form takes the
            // store URL with Path "collected?", which is the first URL's path up to its "?" with
            // the query "scene=2" dropped.
            host.Call("WebBrowserManagerModule", "ReplaceBrowserTag", "[\"z27t\",\"https://x.example/collected?scene=2\",\"https://x.example/r\"]");
            // The host.Call calls above are not waited on, so the queue is drained before the tabs
            // are read.
            Drain();
            Assert.Equal("https://app.profilehub.example/management#{\"action\":\"open\",\"messageId\":\"m1\",\"callback\":\"cb\"}", Tabs().Single(t => t.Key == "FBrowserManagement").Url);
            Assert.DoesNotContain(Tabs(), t => t.Key == "z27t");
            Assert.Equal("http://api.profilehub.example/en/management/recyclebin/store", FormTagOpeartions.Shown.Url);
            Assert.Equal("collected?", FormTagOpeartions.Shown.Path);

            // The tab is closed by its key, here the one that OpenBrowserManagementNew opened.
            host.Call("WebBrowserManagerModule", "CloseWebBrowser", "[\"FBrowserManagement\"]");
            Drain();
            Assert.DoesNotContain(Tabs(), t => t.Key == "FBrowserManagement");
        }
    }

    // Profile wipes: the folders sit under SuperBrowserAppInfo.Root (one collection with the other tests that set it).
    [Collection("SuperBrowserAppInfo")]
    public class WebBrowserManagerModuleWipeTests : ModuleCallTests
    {
        [Fact]
        public void ClearUserData_WipesTheProfilesFolders()
        {
            // Root points at this test's temporary folder, so every profile path the module wipes
            // lies under it.
            SuperBrowserAppInfo.Root = dir;
            host.Register(new WebBrowserManagerModule());
            // Each of the five ids gets UserData, Cache and Session folders. "z27keep" is spared
            // by all the wipes and is used later for the restart.
            string[] ids = { "z27w1", "z27w2", "z27w3", "z27sid", "z27keep" };
            foreach (string id in ids)
                foreach (string folder in new[] { "UserData", "Cache", "Session" })
                    Directory.CreateDirectory(Path.Combine(dir, folder, id, "Default"));

            // A Cookies file and a History file in the same profile let the keep_cookie wipe show
            // which of the two it spares.
            string cookies = Path.Combine(dir, "UserData", "z27w2", "Default", "Cookies");
            File.WriteAllText(cookies, "session=1");
            File.WriteAllText(Path.Combine(dir, "UserData", "z27w2", "Default", "History"), "visited");

            Assert.Equal("success", (string)Call("WebBrowserManagerModule", "ClearBrowserUserData", "[\"z27w1\",false]").Value["msg"]);
            // keep_cookie: the batch wipe leaves the cookie store alone
            Assert.Equal(0, (int)Call("WebBrowserManagerModule", "BatchClearBrowserUserData", "[[\"z27w2\",\"z27w3\"],false,true]").Value["ret"]);
            // After the wipe, Cookies is the only file left anywhere in z27w2's user data, and its
            // content is unchanged.
            Assert.Equal(new[] { cookies }, Directory.GetFiles(Path.Combine(dir, "UserData", "z27w2"), "*", SearchOption.AllDirectories));
            Assert.Equal("session=1", File.ReadAllText(cookies));
            // The leftover folder is removed by hand so the final listing sees only the profile
            // that was never wiped.
            Directory.Delete(Path.Combine(dir, "UserData", "z27w2"), true);
            // keep_sid: the session folder stays
            Assert.Equal(0, (int)Call("WebBrowserManagerModule", "BatchClearBrowserUserData", "[[\"z27sid\"],false,false,true]").Value["ret"]);
            // With the fourth argument true the user data goes but the Session folder stays.
            Assert.False(Directory.Exists(Path.Combine(dir, "UserData", "z27sid")));
            Assert.True(Directory.Exists(Path.Combine(dir, "Session", "z27sid")));
            Directory.Delete(Path.Combine(dir, "Session", "z27sid"), true);
            // Every top folder now holds "z27keep" alone, so no wipe reached a profile it was not
            // given.
            foreach (string folder in new[] { "UserData", "Cache", "Session" })
                Assert.Equal(new[] { "z27keep" }, Directory.GetDirectories(Path.Combine(dir, folder)).Select(Path.GetFileName));

            // with a restart: the user dismisses the message box, then the profile's tab loads again
            FormTagOpeartions.AddTabNotCloseForm(null, "z27keep", "z27keep", null, false, "about:blank", "z27keep");
            // The call is not waited on here because the restart blocks until the message box
            // titled "info" is dismissed.
            Promise restart = host.Call("WebBrowserManagerModule", "ClearBrowserAndRestart", "[\"z27keep\",false]");
            Form box = null;
            // The box is polled for up to 100 times 100 ms, about 10 seconds, among the
            // application's open forms.
            for (int i = 0; i < 100 && (box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "info")) == null; i++)
                Thread.Sleep(100);
            // A zero-timeout wait that returns false shows the call is still pending while the box
            // is open.
            Assert.False(restart.Wait(0));
            // The form is closed through Invoke so the close runs on the thread that owns it.
            box.Invoke(new Action(box.Close));
            Assert.True(restart.Wait());
            Assert.False(Directory.Exists(Path.Combine(dir, "UserData", "z27keep")));
            // Loads is 2: one load when the tab was added and one more after the wipe.
            Assert.Equal(2, WebBrowserManagerModuleTests.Tabs().Single(t => t.Key == "z27keep").Loads);
        }
    }

    // The management server's calls go to the store server (QUAVITIX) named in the config folder (Global.CONFIGPATH);
    // the page's JS callbacks (JsbHttpUtil.Page) are the last registering host's, so these run alone.
    [Collection("SuperBrowserCommonShared serial")]
    public class WebBrowserManagerModuleSerialTests : ModuleCallTests
    {
        /// <summary>
        /// This carrier only holds an id and a core type, and is handed straight to the module's
        /// observer methods.
        /// </summary>
        class Provider : IBrowserDataProvider
        {
            public string BrowserId { get; set; }
            public CoreType CoreType { get; set; }
        }

        /// <summary>
        /// The module is kept in a field so the tests can call its observer methods on the same
        /// instance the host dispatches to.
        /// </summary>
        private readonly WebBrowserManagerModule module = new WebBrowserManagerModule();

        public WebBrowserManagerModuleSerialTests()
        {
            host.Register(module);
        }

        [Fact]
        public void Launches_StopAtTheLicenceCheck()
        {
            // The launch variants differ in argument shape: a proxy given as a JSON string, a null
            // proxy, an options object, a settings object, and a settings object with a
            // capitalised "BrowserId".
            host.Call("WebBrowserManagerModule", "OpenWebBrowser", "[\"z27a\",\"{\\\"ip\\\":\\\"127.0.0.1\\\",\\\"port\\\":1080}\",\"about:blank\",true]");
            host.Call("WebBrowserManagerModule", "OpenFireFoxWebBrowser", "[\"z27a\",null,\"about:blank\"]");
            host.Call("WebBrowserManagerModule", "OpenWebBrowserExtended", "[\"z27a\",null,\"about:blank\",{\"startThreadId\":3}]");
            host.Call("WebBrowserManagerModule", "OpenWebBrowser", "[\"z27a\",{\"browserId\":\"z27a\"}]");
            foreach (string method in new[] { "OpenWebBrowserIntermediaryModel", "OpenWebBrowserWebRTCModel" })
                host.Call("WebBrowserManagerModule", method, "[\"z27a\",null,\"about:blank\"]");
            host.Call("WebBrowserManagerModule", "OpenWebBrowserAutomationModel", "[\"z27a\",{\"BrowserId\":\"z27a\"}]");
            WebBrowserManagerModuleTests.Drain();

            // None of the launches leaves a trace in the running ids, the manager's id list, the
            // worker callbacks or the status list.
            Assert.DoesNotContain("z27a", LicenseChecker.RunningIds);
            Assert.DoesNotContain("z27a", BrowserManagerModel.GetAllBorwserIds());
            Assert.DoesNotContain(host.JSCallbacks, c => c.Key.StartsWith("WorkerCallMachine."));
            Assert.DoesNotContain((JArray)Call("WebBrowserManagerModule", "GetGarlaTraStatusList", "[]").Value["data"], s => (string)s["browserid"] == "z27a");
        }

        [Fact]
        public void StatusList_ReportsWhatTheObserverHeard()
        {
            // The observer calls run in this order, and the status entry keeps the later running
            // report's status 2, progress 40 and core type, together with the success message.
            module.OnOpenSucceedBrowser(new Provider { BrowserId = "z27s", CoreType = CoreType.Blink });
            module.OnRunningBrowser(new Provider { BrowserId = "z27s", CoreType = CoreType.FireFox }, 2, 40);
            // The third argument is what GetStoreDetailError later returns as "msg".
            module.SetStoreDetialError("z27s", "5", "no proxy", "d");
            WebBrowserManagerModuleTests.Drain();

            var state = ((JArray)Call("WebBrowserManagerModule", "GetGarlaTraStatusList", "[]").Value["data"]).Single(s => (string)s["browserid"] == "z27s");
            Assert.Equal((2, 40, "2", "open the browser successfully"), ((int)state["status"], (int)state["progress"], (string)state["coreType"], (string)state["msg"]));
            // The running report also pushed a page callback whose first argument is a JSON string
            // holding the same progress.
            var page = host.JSCallbacks.Last(c => c.Key == "Browser.callback_webview_open_status").Value;
            Assert.Equal(40, (int)JObject.Parse((string)page["args"][0])["data"]["progress"]);
            Assert.Equal("no proxy", (string)Call("WebBrowserManagerModule", "GetStoreDetailError", "[\"z27s\"]").Value["msg"]);
            // An id with no recorded error answers a null "ret" rather than an Error.
            Assert.Equal(JTokenType.Null, Call("WebBrowserManagerModule", "GetStoreDetailError", "[\"z27none\"]").Value["ret"].Type);
            Assert.Equal(12, ((JArray)Call("WebBrowserManagerModule", "GetWebsitesList", "[]").Value["list"]).Count);
        }

        [Fact]
        public void PasswordsStoresAndLogin_GoToTheServer()
        {
            // The port is 45000 plus the low 10 bits of TickCount, so it falls between 45000 and
            // 46023.
            using (var server = new VendorServer.VendorServer(45000 + (Environment.TickCount & 1023)))
            {
                Directory.CreateDirectory(Path.Combine(dir, "data", "manual"));
                // The module reads the vendor server's base address from devServer.xml under
                // data/manual in the config folder.
                File.WriteAllText(Path.Combine(dir, "data", "manual", "devServer.xml"), "<DevServerInfo><SGBaseApi>" + server.Url + "</SGBaseApi></DevServerInfo>");
                Global.CONFIGPATH = dir;
                File.WriteAllText(Path.Combine(dir, "settings.cfg"), "{\"UploadLoginUsername\":\"true\"}");
                // Settings.Init reloads settings.cfg so UploadLoginUsername is on for
                // GetLastLoginUsernames.
                Settings.Init();

                // GetUrlFull echoes the configured base address, which shows the config was picked
                // up.
                Assert.Equal(server.Url, (string)Call("WebBrowserManagerModule", "GetUrlFull", "[]").Value["msg"]);
                Assert.Equal(1, (int)Call("WebBrowserManagerModule", "OnSavePassword", "[\"z27p\",\"https://shop.example:8443/login?x=1\",\"zoe\",\"pw\"]").Value["ret"]);
                var saved = (JObject)server.Received.Single(r => r.Key == "/browser/password/list").Value;
                Assert.Equal(("https://shop.example:8443", "zoe", "manual"), ((string)saved["websiteUrl"], (string)saved["username"], (string)saved["source"]));
                // A bare "login" has no scheme or host to reduce, and the call fails with an
                // Error.
                Assert.NotNull(Call("WebBrowserManagerModule", "OnSavePassword", "[\"z27p\",\"login\",\"zoe\",\"pw\"]").Error);

                JToken list = Call("WebBrowserManagerModule", "GetStoreList", "[2,20,\"shop\",\"z27p\",null]").Value;
                // The page number and filter key come back from the server as strings.
                Assert.Equal(("2", "shop"), ((string)list["data"]["page"], (string)list["data"]["filterKey"]));

                JToken names = Call("WebBrowserManagerModule", "GetLastLoginUsernames", "[]").Value;
                Assert.True((bool)names["data"]["uploadLoginUsername"]);
                Assert.Equal(UserModel.UserName, (string)names["msg"]);
            }
            // After the server is disposed, a store list call still answers "ret" 0.
            Assert.Equal(0, (int)Call("WebBrowserManagerModule", "GetStoreList", "[1,20,\"\",\"z27p\",null]").Value["ret"]);
        }
    }
}
