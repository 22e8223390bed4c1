/*
 * Checks three per-browser models against real static state. The exit-IP check runs against a
 * local HttpListener, and its stored result is read from the database. A browser's cache file is
 * read and written back. The language falls back to the UI culture. The IP test changes
 * BaseConfig, SharedInfo and TaskHelpers, which is why the class runs in the serial collection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using SuperBrowserCommonShared.Helpers;
using SuperBrowserShared;
using SuperBrowserShared.Common;
using SuperBrowserShared.Handler;
using SuperBrowserShared.Model;
using SuperBrowserShared.Model.DataCache;
using Xunit;

namespace Program.Tests.SuperBrowserShared
{
    // CheckNetIp closes all browsers when the IP changed, so it runs alone
    [Collection("SuperBrowserCommonShared serial")]
    public class PerBrowserModelTests
    {
        // The IP-check service (BaseConfig.IpCheckUrl, an HttpListener here) reports the exit IP: another IP than
        // SharedInfo.localIp fails the check, which is run again on the next call until one passes; an answer
        // without an ipaddress (an error object) counts as an unchanged IP.
        [Fact]
        public void ExitIpCheck_FailsOnAChangedIp_ChecksAgain_ThenPasses()
        {
            // Binding to port 0 lets the OS pick an unused port. It is read, then released so the
            // HttpListener can take it.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            // HttpListener prefixes must end with a slash.
            var url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/ipcheck/";
            free.Stop();
            // Served one per request, in order: an error object, an IP other than the local one,
            // then the local IP.
            var answers = new Queue<JObject>(new[] { new JObject { ["error"] = "busy" }, new JObject { ["ipaddress"] = "10.9.9.9", ["risklevel"] = 1 }, new JObject { ["ipaddress"] = "10.0.0.1", ["risklevel"] = 1 } });
            var asked = 0;
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                Task.Run(() =>
                {
                    while (listener.IsListening)
                    {
                        var context = listener.GetContext();
                        var body = JObject.Parse(new StreamReader(context.Request.InputStream).ReadToEnd());
                        // Each request must carry the encrypted local IP in data8.
                        Assert.Equal(EncryptTool.EncryptStringWithKey("10.0.0.1"), (string)body["data8"]);
                        // Counted on the listener thread and read on the test thread, hence
                        // Interlocked.
                        Interlocked.Increment(ref asked);
                        var answer = System.Text.Encoding.UTF8.GetBytes(answers.Dequeue().ToString());
                        context.Response.OutputStream.Write(answer, 0, answer.Length);
                        context.Response.Close();
                    }
                });
                TaskHelpers.Init(false);
                BaseConfig.IpCheckUrl = url;
                SharedInfo.localIp = "10.0.0.1";
                var model = new BrowserEnvSafetyModel("b23");
                var msg = new JObject { ["browserId"] = "b23" };

                // A message with no browserId takes the first answer, the error object, and passes
                // because that counts as an unchanged IP.
                Assert.True(new BrowserEnvSafetyModel("b23e").CheckNetIp(new JObject(), null, out _, out _, out _));

                Assert.False(model.CheckNetIp(msg, null, out _, out _, out _));
                Assert.True(model.CheckNetIp(msg, null, out _, out _, out _));
                // Once the check has passed it is not asked again, so this call makes no request
                // and the queue is never emptied.
                Assert.True(model.CheckNetIp(msg, null, out _, out _, out _));
                // Three requests for four checks, as traced above.
                Assert.Equal(3, asked);

                string stored = null;
                DBTool.UseDB(db =>
                {
                    using (var command = db.sqlite.CreateCommand())
                    {
                        // The passing check is saved in the grow table under this key.
                        command.CommandText = "select growStr from `grow` where growKey = 'EnvStatus_IpCheckInfo'";
                        stored = (string)command.ExecuteScalar();
                    }
                });
                Assert.Equal("10.0.0.1", (string)JObject.Parse(stored)["localIp"]);
            }
        }

        // A browser's cache file (FrameCache/<encrypted key>.json) is read on Load; a change to an item is saved back.
        [Fact]
        public void BrowserCache_LoadsTheFile_AndSavesAChangedItem()
        {
            // A unique key, so no other cache file has the same name.
            var key = "b23_" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(AppSetting.FrameCache);
            // The file name is the key encrypted by LocalDataEncrypt plus ".json".
            var file = Path.Combine(AppSetting.FrameCache, new LocalDataEncrypt().Encrypt(key) + ".json");
            File.WriteAllText(file, "{\"cacheItems\":{\"core\":{\"type\":0,\"name\":\"core\",\"sign\":\"s1\",\"data\":{\"ver\":5}}}}");
            try
            {
                var cache = BrowserCache.Load(key);
                // The second argument is the default given when "ver" is missing.
                Assert.Equal(5, cache[CacheType.core].Value("ver", 0));
                Assert.Equal(file, cache[CacheType.core].cache_file);

                // Nothing else is called before the file is read, so SetValue must write the file
                // itself.
                cache[CacheType.core].SetValue("ver", 6);
                var saved = JObject.Parse(File.ReadAllText(file));
                Assert.Equal(6, (int)saved["cacheItems"]["core"]["data"]["ver"]);
            }
            finally
            {
                // In finally, so the file is removed even when an assertion fails.
                File.Delete(file);
            }
        }

        // Without a language set, the language is the UI culture's LanEnum name in upper case.
        [Fact]
        public void Language_FallsBackToTheUiCulture()
        {
            var culture = CultureInfo.CurrentUICulture;
            try
            {
                CultureInfo.CurrentUICulture = new CultureInfo("zh-CN");
                // An empty string counts as no language set.
                LanguageModel.SetLanguage("");
                // For the UI culture zh-CN the answer is "ZH_CN".
                Assert.Equal("ZH_CN", LanguageModel.GetLanguage());
            }
            finally
            {
                CultureInfo.CurrentUICulture = culture;
            }
        }
    }
}
