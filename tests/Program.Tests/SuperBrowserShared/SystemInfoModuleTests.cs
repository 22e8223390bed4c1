using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CefHost;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.Win32;
using Program.Tests.FenviDex;
using SuperBrowserCommonShared.Native;
using SuperBrowserShared;
using SuperBrowserShared.Config;
using SuperBrowserShared.Model.EnvironmentCheck;
using SuperBrowserShared.Modules;
using SuperBrowserShared.Native;
using SuperBrowserShared.Network;
using Xunit;

namespace Program.Tests.SuperBrowserShared
{
    // SystemInfoModule called through the browser host stand-in as a page calls it. Its settings (settings.cfg under
    // Global.CONFIGPATH) and folders (UIHelper.TempPath) are in a temp folder; NativeIMP gets the real tools and updater,
    // CommonNativeIMP the real system helper (SysInfoHelper), as Entrance hands them on.
    [Collection("SuperBrowserCommonShared serial")]
    public class SystemInfoModuleTests : IDisposable
    {
        private readonly ModuleHost host = new ModuleHost();
        private readonly string dir = Path.Combine(Path.GetTempPath(), "sysinfo_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Both paths are static; they are kept here so Dispose can put them back for the other
        /// tests in the collection.
        /// </summary>
        private readonly string oldConfig = Global.CONFIGPATH, oldTemp = UIHelper.TempPath;

        public SystemInfoModuleTests()
        {
            Directory.CreateDirectory(dir);
            Global.CONFIGPATH = dir;
            UIHelper.TempPath = dir;
            // Settings are read again after the paths move, so they come from settings.cfg in the
            // temp folder.
            Settings.Init();
            NativeIMP.Init(new SuperBrowser.Helper.AutoUpdaterHelper(), null, null, null, new SuperBrowser.Model.Tools(), null, null);
            CommonNativeIMP.Init(null, new SuperBrowser.Helper.SysInfoHelper(), null, null, null, null, null, null);
            host.Register(new SystemInfoModule());
        }

        public void Dispose()
        {
            host.Call("SystemInfoModule", "ExitApplication", "[]");
            // The static helpers are cleared so no later test sees the real tools, updater or
            // system helper.
            NativeIMP.Init(null, null, null, null, null, null, null);
            CommonNativeIMP.Init(null, null, null, null, null, null, null, null);
            Global.CONFIGPATH = oldConfig;
            UIHelper.TempPath = oldTemp;
            // Settings are read again from the restored folder before the temp folder is deleted.
            Settings.Init();
            Directory.Delete(dir, true);
        }

        private JToken Call(string method, string args)
        {
            Promise promise = host.Call("SystemInfoModule", method, args);
            // After 30 s the test fails instead of blocking.
            Assert.True(promise.Wait(30000));
            // A rejected call sets Error; a call meant to fail goes through host.Call directly,
            // not through here.
            Assert.Null(promise.Error);
            return promise.Value;
        }

        // The page's event of that name, taken off the host's record once it came (10 s at most).
        private JObject Event(string name)
        {
            // 100 tries, 100 ms apart. The list is filled from another thread, hence the lock.
            for (int i = 0; i < 100; i++, Thread.Sleep(100))
                lock (host.JSCallbacks)
                {
                    int at = host.JSCallbacks.FindIndex(c => c.Key == name);
                    if (at < 0)
                        continue;
                    JObject data = host.JSCallbacks[at].Value;
                    // The event is removed once taken, so asking again for the same name waits for
                    // a new one (on_socket_check is awaited twice).
                    host.JSCallbacks.RemoveAt(at);
                    return data;
                }
            throw new TimeoutException(name);
        }

        [Fact]
        public void Settings_AreKeptInTheSettingsFile_AndABadArgumentRejects()
        {
            Call("SetDefaultZoomLevel", "[3]");
            host.Call("SystemInfoModule", "SetNotificationSetting", "[false]"); // no promise: the page doesn't wait
            Call("SetBrowserDataTempSize", "[{\"size\":\"30\"}]");
            // Rereading the file shows the values were written, not just held in memory.
            Settings.Init();

            Assert.Equal(3, (int)Call("GetDefaultZoomLevel", "[]"));
            Assert.False((bool)Call("GetNotificationSetting", "[]"));
            Assert.Equal("30", (string)Call("GetBrowserDataTempSize", "[]"));
            Assert.NotNull(host.Call("SystemInfoModule", "SetDefaultZoomLevel", "[\"big\"]").Error);
            Assert.NotNull(host.Call("SystemInfoModule", "SetBrowserDataTempSize", "[{\"size\":\"big\"}]").Error);
            // The rejected size left the stored value at 30.
            Assert.Equal("30", (string)Call("GetBrowserDataTempSize", "[]"));
        }

        [Fact]
        public void ChosenNetLine_IsKeptAndThePageIsTold()
        {
            // Two lines on loopback ports 1 and 2; only L1 has a test_url.
            File.WriteAllText(Path.Combine(dir, "sysconfig.cfg"), "{\"NET_LINE_CONFIG\":{\"LINE_LIST\":{" +
                "\"L1\":{\"caldetrowg\":\"http://127.0.0.1:1/one/\",\"test_url\":\"http://127.0.0.1:1/\"},\"L2\":{\"caldetrowg\":\"http://127.0.0.1:2/two/\"}}}}");
            ServerApiConfig.Init();

            host.Call("SystemInfoModule", "SetSelectNetLineKey", "[\"L2\"]");

            Assert.Equal("L2", ServerApiConfig.SelectNetLineKey);
            Assert.NotNull(Event("onSelectNetLine"));
            JToken info = Call("GetNetLineInfo", "[]");
            Assert.Equal("in_netLine", (string)info["type"]);
            // The lines come back in the file's order.
            Assert.Equal(new[] { "L1", "L2" }, ((JObject)info["data"]).Properties().Select(p => p.Name));

            // the lines' speed test: the page hears when it is done
            Assert.Equal("in_check", (string)Call("CheckLineStatus", "[]")["type"]);
            Assert.NotNull(Event("onNetLineInfoChange"));
        }

        [Fact]
        public void EnvironmentCheck_RunsOnThisMachine()
        {
            Call("StartCheckEnv", "[]");

            var status = CheckStatus.NotChecked;
            // Up to 150 polls, 200 ms apart (30 s), for the check to leave NotChecked.
            for (int i = 0; i < 150 && status == CheckStatus.NotChecked; i++, Thread.Sleep(200))
                status = (CheckStatus)(int)Call("GetCheckEnvStatus", "[0]");
            Assert.Contains(status, new[] { CheckStatus.Passed, CheckStatus.HasIssues });
            Assert.True(CheckSystemInfoModel.Instance().GetTimeStamp() > 0);
        }

        [Fact]
        public void CacheFolders_AreMeasuredCleanedAndRecovered()
        {
            // BrowserData, with one profile folder p1, and temp both lie in the folder that
            // TempPath points at.
            string data = Path.Combine(dir, "BrowserData"), profile = Path.Combine(data, "p1"), temp = Path.Combine(dir, "temp");
            Directory.CreateDirectory(profile);
            Directory.CreateDirectory(temp);
            // 1 << 20 = 1,048,576 bytes, reported as 1.0, so the size is in MB.
            File.WriteAllBytes(Path.Combine(profile, "cache.bin"), new byte[1 << 20]);
            File.WriteAllText(Path.Combine(temp, "t.txt"), "x");

            Assert.Equal(1.0, (double)Call("GetBrowserDataTempUsedSize", "[]"));
            // The optimize empties temp but leaves the profile folder standing.
            Assert.True((bool)Call("StartOptimize", "[{\"cache\":true,\"nature\":true}]"));
            Assert.Empty(Directory.GetFileSystemEntries(temp));
            Assert.True(Directory.Exists(profile));

            Assert.True((bool)Call("DeleteBrowserDataTemp", "[]"));
            // The delete finishes in the background; it gets up to 50 x 100 ms.
            for (int i = 0; i < 50 && Directory.GetFileSystemEntries(data).Length > 0; i++)
                Thread.Sleep(100);
            Assert.Empty(Directory.GetFileSystemEntries(data));
            File.WriteAllText(Path.Combine(data, "again.txt"), "x");
            // ClearAlwaysOpen is checked at once, without waiting.
            Assert.True((bool)Call("ClearAlwaysOpen", "[]"));
            Assert.Empty(Directory.GetFileSystemEntries(data));

            // a file standing in the cache folder's place isolates it
            Directory.Delete(data);
            File.WriteAllText(data, "");
            Assert.False((bool)Call("CheckCacheFloder", "[]"));
            Assert.True((bool)Call("RevertCacheFloder", "[]"));
            Assert.True((bool)Call("CheckCacheFloder", "[]"));
        }

        [Fact]
        public void ProxyAndDnsProbes_ReachLoopback()
        {
            // Port 0 lets the system pick a free port.
            var proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            int port = ((IPEndPoint)proxy.LocalEndpoint).Port;
            string args = "[{\"ip\":\"127.0.0.1\",\"port\":\"" + port + "\",\"type\":\"socks5\"}]";
            // One client only: the first probe reads three bytes and gets a two-byte reply. After
            // Stop, later probes are refused.
            Task.Run(() =>
            {
                using (var client = proxy.AcceptTcpClient())
                {
                    client.GetStream().Read(new byte[3], 0, 3);
                    client.GetStream().Write(new byte[] { 5, 0 }, 0, 2);
                }
            });

            // CheckProxy answers true at once. The probe's outcome comes as the on_socket_check
            // event: 0 here, -1 once nothing listens.
            Assert.True((bool)Call("CheckProxy", args));
            Assert.Equal(0, (int)Event("on_socket_check")["data"]["errorCode"]);
            // GetLocalDnsStatus probes this port: 1 while the listener runs, 0 after Stop.
            AppConstant.COUNTRY_START_PORT = port;
            AppConstant.COUNTRY_START_NUM = 0;
            Assert.Equal(1, (int)Call("GetLocalDnsStatus", "[]"));

            proxy.Stop();
            Assert.Equal(0, (int)Call("GetLocalDnsStatus", "[]"));
            Call("CheckProxy", args);
            Assert.Equal(-1, (int)Event("on_socket_check")["data"]["errorCode"]);
        }

        [Fact]
        public void UpdateCalls_GoThroughTheUpdaterHelper()
        {
            using (var server = new UpdateServer("app.txt"))
            {
                server.List = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new[] { new { Version = "9.9.1", UpdateMode = 1, DownloadURL = server.Url + "Bundle.zip", Md5FilePath = server.Url + "md5.json" } }));
                BaseConfig.UpdateUrl = server.Url + "update.json";

                Assert.Equal("1", (string)Call("CheckNewVersion", "[]"));
                Assert.Equal("9.9.1", (string)Call("GetUpdateInfos", "[]")[0]["Version"]);
                Assert.False((bool)Call("UpdateVersion", "[\"0.1\"]"));
            }
        }

        // Auto-start is the program's entry in the user's Run key, added and removed.
        [Fact]
        public void AutoStart_IsRegisteredAndRemoved()
        {
            Call("SetAutoStart", "[1]");
            Assert.Equal(1, (int)Call("GetAutoStart", "[]"));
            Call("SetAutoStart", "[0]");
            Assert.Equal(0, (int)Call("GetAutoStart", "[]"));
        }

        [Fact]
        public void DefaultBrowser_IsSetForThisProgram()
        {
            try
            {
                // The result is read right after, through GetIsDefaultBrowser.
                host.Call("SystemInfoModule", "SetDefaultBrowser", "[]"); // no promise
                Assert.True((bool)Call("GetIsDefaultBrowser", "[]"));
            }
            finally
            {
                // The http and https class keys of the current user are removed even when the set
                // failed; a missing key doesn't throw.
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Classes\http", false);
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Classes\https", false);
            }
        }

        [Fact]
        public void Macs_AreTheNetworkAdapters()
        {
            JObject answer = JObject.Parse((string)Call("GetMacs", "[]"));
            Assert.Equal(0, (int)answer["code"]);
            // Only non-loopback adapters with 6-byte addresses count, each written as six
            // dash-separated uppercase pairs.
            Assert.Equal(NetworkInterface.GetAllNetworkInterfaces().Count(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.GetPhysicalAddress().GetAddressBytes().Length == 6), answer["data"].Count());
            Assert.All(answer["data"], m => Assert.Matches("^([0-9A-F]{2}-){5}[0-9A-F]{2}$", (string)m));
        }
    }
}
