using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Program.Tests.FenviDex;
using SuperBrowser.Helper;
using SuperBrowserShared;
using SuperBrowserShared.Native;
using WinSuperBrowserShared.Model.Updater;
using Xunit;

namespace Program.Tests.SuperBrowserShared
{
    // FenviDex's pipe name is fixed and the child takes this process's XDG_DATA_HOME: run alone.
    [CollectionDefinition(nameof(AutoUpdaterHelperTests), DisableParallelization = true)]
    public class AutoUpdaterHelperCollection { }

    // The update server is an HttpListener on 127.0.0.1 serving the update list, Bundle.zip and the MD5 list;
    // BaseConfig.UpdateUrl points the helper at it. FenviDex.exe lies beside the test assembly (BaseConfig.AppPath).
    [Collection(nameof(AutoUpdaterHelperTests))]
    public class AutoUpdaterHelperTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "autoupd_" + Guid.NewGuid().ToString("N"));
        private readonly string version = "9.0." + Environment.TickCount % 100000;
        private readonly UpdateServer server = new UpdateServer("app.txt");
        private readonly IAutoUpdaterHelper helper = new AutoUpdaterHelper();

        public AutoUpdaterHelperTests()
        {
            string url = server.Url;
            server.List = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new[] { new { Version = version, UpdateMode = 1, DownloadURL = url + "Bundle.zip", Md5FilePath = url + "md5.json" } }));
            BaseConfig.UpdateUrl = url + "update.json";
        }

        private string UploadRoot => Path.Combine(Path.GetDirectoryName(BaseConfig.AppPath.TrimEnd('/', '\\')), version);

        public void Dispose()
        {
            server.Dispose();
            foreach (var d in new[] { dir, UploadRoot })
                try { Directory.Delete(d, true); } catch (Exception) { }
        }

        private int Check()
        {
            var status = new BlockingCollection<int>();
            helper.CheckNewVersion(false, status.Add);
            Assert.True(status.TryTake(out int got, 10000));
            return got;
        }

        [Fact]
        public void CheckNewVersion_KeepsTheServersListAndCallsBackWithItsCount()
        {
            Assert.Equal(1, Check());
            Assert.Equal(version, (string)helper.GetUpdateInfos()[0]["Version"]);

            server.Stop();
            Assert.Equal(-1, Check());
        }

        // FenviDex.exe runs as its own process: it downloads, checks and unzips into the install folder's
        // sibling named by the version and writes the ready flag; its pipe replies reach the action.
        [Fact]
        public void UpdateVersion_StartsFenviDex_WhichMakesTheVersionReady()
        {
            Assert.Equal(1, Check());
            Assert.False(helper.UpdateVersion("0.1", null));

            string before = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(dir, "data"));
            var reports = new BlockingCollection<string>();
            try
            {
                Assert.True(helper.UpdateVersion(version, (status, progress) => reports.Add(status + " " + progress)));
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", before);
            }

            string report = null;
            while (report != "3 100" && reports.TryTake(out report, 60000)) { }
            Assert.Equal("3 100", report);
            Assert.Equal("new version", File.ReadAllText(Path.Combine(UploadRoot, "app.txt")));
            var flag = JsonConvert.DeserializeObject<FlagEntity>(File.ReadAllText(Path.Combine(dir, "data", "SuperBrowser", "Config", "Welbenix.txt")));
            Assert.True(flag.IsReady);
            Assert.Equal(version, flag.Version);
        }
    }
}
