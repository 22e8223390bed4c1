/*
 * Tests built-in plugin install and repair. The constructor packs four plugin folders into zips,
 * uploads each zip and its MD5/size sidecar plus a plugin list to a loopback vendor server, and
 * points the config at that server. The first test launches the workbench and checks where the
 * good packages were unpacked, that the bad one was refused, and what the browser was started
 * with. The other two build a workbench provider directly and change an unpacked file, expecting
 * the watcher or the timed check to unpack the package again into a new folder.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using SuperBrowserShared.Browser;
using SuperBrowserShared.Model;
using SuperBrowserShared.Model.Plugin;
using Xunit;

namespace Program.Tests.SuperBrowserShared
{
    // Built-in plugins: the plugin list and packages (zip + {"md5","filesize"} .txt) are served by the
    // loopback vendor stand-in at the QUAVITIX address (devServer.xml); SBShopReport.zip's info gives a wrong MD5.
    // Serial: the tests set Global.CONFIGPATH and SuperBrowserAppInfo.Root.
    [Collection("SuperBrowserCommonShared serial")]
    public class BuiltinPluginTests : IDisposable
    {
        /// <summary>
        /// The port is 45000 plus the low 10 bits of TickCount, from 45000 to 46023; a TickCount of
        /// 5000 gives 45904.
        /// </summary>
        private readonly VendorServer.VendorServer server = new VendorServer.VendorServer(45000 + (Environment.TickCount & 1023));
        private readonly string root = Path.Combine(Path.GetTempPath(), "plugin26_" + Guid.NewGuid().ToString("N"));

        public BuiltinPluginTests()
        {
            // devServer.xml under CONFIGPATH/data/manual directs the base API to the loopback
            // server.
            Directory.CreateDirectory(Path.Combine(root, "cfg", "data", "manual"));
            File.WriteAllText(Path.Combine(root, "cfg", "data", "manual", "devServer.xml"), "<DevServerInfo><SGBaseApi>" + server.Url + "</SGBaseApi></DevServerInfo>");
            global::SuperBrowserShared.Network.Global.CONFIGPATH = Path.Combine(root, "cfg");
            SuperBrowserAppInfo.Root = Path.Combine(root, "data");
            var list = new JArray();
            var client = new WebClient();
            foreach (string name in new[] { "SBCRM.zip", "SBMessage.zip", "SBShopReport.zip", "SBWorkbench.zip" })
            {
                string dir = Path.Combine(root, "src", name);
                Directory.CreateDirectory(dir);
                // sbconfig.json names the plugin type through PluginPath.IdOf, the same id the
                // provider is later asked about.
                File.WriteAllText(Path.Combine(dir, "sbconfig.json"), "{\"plugintype\":\"" + PluginPath.IdOf(name) + "\"}");
                File.WriteAllText(Path.Combine(dir, "manifest.json"), "{\"name\":\"" + name + "\"}");
                ZipFile.CreateFromDirectory(dir, Path.Combine(root, name));
                byte[] zip = File.ReadAllBytes(Path.Combine(root, name));
                // Lowercase hex MD5 of the zip bytes; SBShopReport gets a digest that does not
                // match its zip.
                string md5 = name == "SBShopReport.zip" ? new string('0', 32) : string.Concat(MD5.Create().ComputeHash(zip).Select(b => b.ToString("x2")));
                client.UploadData(server.Url + "/plugin/update/" + name, "PUT", zip);
                // The sidecar shares the zip's name with a .txt extension and holds its md5 and
                // filesize.
                client.UploadString(server.Url + "/plugin/update/" + Path.ChangeExtension(name, ".txt"), "PUT", "{\"md5\":\"" + md5 + "\",\"filesize\":" + zip.Length + "}");
                // Entries download through the "download=" query; position and is_must are given
                // as fixed values.
                list.Add(new JObject { ["name"] = name, ["zip_url"] = server.Url + "/plugin/update?download=" + name, ["position"] = new JArray(2), ["is_must"] = 4 });
            }
            client.UploadString(server.Url + "/plugin/update/plugin_list.json", "PUT", list.ToString());
            // Runs after the list is uploaded, so the plugin configuration is read from the
            // server's list.
            PluginConfig.Init();
        }

        public void Dispose()
        {
            server.Dispose();
        }

        /// <summary>
        /// Polls every 100 ms for the given number of seconds and returns a final check.
        /// </summary>
        private static bool Wait(Func<bool> done, int seconds = 15)
        {
            for (int i = 0; i < seconds * 10 && !done(); i++) Thread.Sleep(100);
            return done();
        }

        [Fact]
        public void AWorkbenchLaunchInstallsItsPluginsIntoVersionedFoldersAndLoadsThem()
        {
            // Adds the browser core; Root stays the same data folder the constructor set.
            BrowserManagerModelTests.InstallCore(root);
            XToolStatus.Reset();
            global::SuperBrowserCommonShared.Helpers.TaskHelpers.Init(false);
            try
            {
                Assert.True(BrowserManagerModel.OpenWorkbench());
                Assert.True(Wait(() => BrowserManagerModel.FindBrowserProfile("-1", 0)?.Pid > 0));
                var provider = (WorkbenchDataProvider)BrowserManagerModel.FindBrowserDataProvider("-1");
                // The command line the workbench was actually started with.
                string arguments = BrowserManagerModel.FindBrowserProfile("-1", 0).Process.Process.StartInfo.Arguments;

                // the two good packages: unpacked into a versioned folder each, loaded by the browser
                string plugins = Path.Combine(SuperBrowserAppInfo.Root, "plugins", ClientModel.ClientId);
                foreach (string name in new[] { "SBCRM", "SBMessage", "SBWorkbench" })
                {
                    // Exactly one "plugin*" folder per package, the versioned unpack target.
                    string folder = Assert.Single(Directory.GetDirectories(Path.Combine(plugins, name), "plugin*"));
                    // The unpacked manifest matches the one packed into the zip.
                    Assert.Equal(File.ReadAllText(Path.Combine(root, "src", name + ".zip", "manifest.json")), File.ReadAllText(Path.Combine(folder, "manifest.json")));
                    Assert.Contains(folder, provider.GetBuiltinPluginPaths());
                    Assert.Contains(folder, arguments);
                    Assert.True(provider.GetPluginInstalled(PluginPath.IdOf(name + ".zip")));
                }
                Assert.Contains("--load-extension=", arguments);
                // the workbench opens its plugin's page
                Assert.EndsWith("\"chrome-extension://sbs_sbworkbench/index.html\"", arguments);
                // the one whose MD5 does not match is refused: neither kept nor unpacked nor loaded
                Assert.False(File.Exists(Path.Combine(plugins, "SBShopReport.zip")));
                Assert.False(Directory.Exists(Path.Combine(plugins, "SBShopReport")));
                Assert.DoesNotContain("SBShopReport", arguments);
                // the sidebar lists the installed plugins by package name
                Assert.Equal(new[] { "SBCRM.zip", "SBMessage.zip", "SBWorkbench.zip" }, BuiltinPluginModel.GetSidebarBuiltinPlugInList(provider).OrderBy(name => name));
            }
            finally
            {
                // Closing happens even if an assertion fails; the wait for exit follows outside.
                BrowserManagerModel.CloseAllWebBrowser(0);
            }
            Assert.True(Wait(() => BrowserManagerModel.FindBrowserProfile("-1", 0) == null));
        }

        [Fact]
        public void AChangedPluginFileIsNoticedByTheWatcherAndUnpackedAgain()
        {
            // A ten-minute interval keeps the timed check from acting within the test.
            PluginCetralModel.CheckInterval = 600000; // the timed check stays out of the way: the watcher alone
            // The provider is made without launching a browser; InitData installs and resolves its
            // plugin folders.
            var provider = new WorkbenchDataProvider { Profile = new BrowserProgress.BrowserProfile("-1", REBundle.WorkbenchRunType, new StarBrowseInfo(), BrowserBasicModel.BrowserProfileModel.GetCoreType("-1")) };
            Assert.True(provider.InitData(null));
            string folder = provider.GetBuiltinPluginPaths().Single(path => path.Contains("SBCRM"));

            // a file in the plugin's folder is replaced: the watcher's re-check finds it changed and unpacks the package again
            File.Delete(Path.Combine(folder, "manifest.json"));
            File.WriteAllText(Path.Combine(folder, "manifest.json"), "{\"name\":\"changed\"}");

            // The folder holding the SBCRM plugin's current path, read again on each call.
            string Current() => Path.GetDirectoryName(BuiltinPluginModel.GetPluginPath(BuiltinPluginModel.SBCRMPName, provider));
            // Up to 30 seconds for the watcher's re-check to unpack into a different folder.
            Assert.True(Wait(() => Current() != folder, 30));
            Assert.Equal(File.ReadAllText(Path.Combine(root, "src", "SBCRM.zip", "manifest.json")), File.ReadAllText(Path.Combine(Current(), "manifest.json")));
            // The changed folder is removed once its replacement is in place.
            Assert.True(Wait(() => !Directory.Exists(folder)));
            // The interval is set back to the 10000 ms the other tests assume.
            provider.OnBrowserDispose(0);
            PluginCetralModel.CheckInterval = 10000;
        }

        [Fact]
        public void TheTimedCheckRepairsAChangedPluginFolderInTheBrowsersList()
        {
            // A 300 ms interval makes the timed check run many times within the wait.
            PluginCetralModel.CheckInterval = 300;
            var provider = new WorkbenchDataProvider { Profile = new BrowserProgress.BrowserProfile("-1", REBundle.WorkbenchRunType, new StarBrowseInfo(), BrowserBasicModel.BrowserProfileModel.GetCoreType("-1")) };
            try
            {
                Assert.True(provider.InitData(null));
                string folder = provider.GetBuiltinPluginPaths().Single(path => path.Contains("SBCRM"));

                // the file changes in place (no new name for the watcher): the timed check finds it and self-repair swaps the folder
                File.WriteAllText(Path.Combine(folder, "manifest.json"), "{\"name\":\"SBCRM.zap\"}");

                // Repair swaps the path in the provider's list for a new folder.
                Assert.True(Wait(() => !provider.GetBuiltinPluginPaths().Contains(folder)));
                string repaired = provider.GetBuiltinPluginPaths().Single(path => path.Contains("SBCRM"));
                Assert.Equal(File.ReadAllText(Path.Combine(root, "src", "SBCRM.zip", "manifest.json")), File.ReadAllText(Path.Combine(repaired, "manifest.json")));
            }
            finally
            {
                provider.OnBrowserDispose(0);
                // Restored in finally so a failure does not leave the short interval for later
                // tests.
                PluginCetralModel.CheckInterval = 10000;
            }
        }
    }
}
