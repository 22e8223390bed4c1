using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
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
        private readonly HttpListener http = new HttpListener();
        private readonly IAutoUpdaterHelper helper = new AutoUpdaterHelper();

        public AutoUpdaterHelperTests()
        {
            byte[] app = Encoding.UTF8.GetBytes("new version"), zip;
            using (var ms = new MemoryStream())
            {
                using (var z = new ZipArchive(ms, ZipArchiveMode.Create, true))
                using (var s = z.CreateEntry("app.txt").Open()) s.Write(app, 0, app.Length);
                zip = ms.ToArray();
            }
            Func<byte[], string> md5 = d => BitConverter.ToString(MD5.Create().ComputeHash(d)).Replace("-", "").ToLowerInvariant();
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            byte[] list = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new[] { new { Version = version, UpdateMode = 1, DownloadURL = url + "Bundle.zip", Md5FilePath = url + "md5.json" } }));
            byte[] md5s = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { zipmd5 = md5(zip), files = new[] { new { FileName = "app.txt", Md5 = md5(app) } } }));
            http.Prefixes.Add(url);
            http.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var ctx = http.GetContext();
                        string path = ctx.Request.Url.AbsolutePath;
                        byte[] body = path.EndsWith(".zip") ? zip : path.EndsWith("md5.json") ? md5s : list;
                        ctx.Response.ContentLength64 = body.Length;
                        ctx.Response.OutputStream.Write(body, 0, body.Length);
                        ctx.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            BaseConfig.UpdateUrl = url + "update.json";
        }

        private string UploadRoot => Path.Combine(Path.GetDirectoryName(BaseConfig.AppPath.TrimEnd('/', '\\')), version);

        public void Dispose()
        {
            http.Close();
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

            http.Stop();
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
