/*
 * Drives native modules through the inherited host, by module name, method name and a JSON array
 * of arguments, and checks either the answers or what the modules reached. Each test first
 * installs the static pieces its module reads: the analysis helper through NativeIMP.Init, the
 * SQLite engine through CommonNativeIMP.Init, the config folder through Global.CONFIGPATH, or the
 * UIHelper folders. It then registers the module and calls it. Tests that install an analysis
 * helper put back an all-null Init before asserting, so a failed assertion never leaves their
 * helper in place for the next test in the collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CefHost;
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Native;
using SuperBrowserShared;
using SuperBrowserShared.Modules;
using SuperBrowserShared.Native;
using SuperBrowserShared.Network;
using Xunit;

namespace Program.Tests.SuperBrowserShared
{
    // Modules whose jobs share static state with other tests: the registered SQLite (CommonNativeIMP),
    // the server address (Global.CONFIGPATH), a started process.
    [Collection("SuperBrowserCommonShared serial")]
    public class ModulesSerialTests : ModuleCallTests
    {
        // Records what the page's analysis calls reach (NativeIMP's analysis helper).
        class Analysis : IStatisticsAnalysisHelper
        {
            /// <summary>
            /// Filled in call order; the first test compares the whole list, so a call that lands
            /// twice or out of order fails it.
            /// </summary>
            public readonly List<string> Events = new List<string>();
            public JObject GetClientProperties() => null;
            public string GetServerUrl(string project) => null;
            public string GetDeviceId() => null;
            public void OnEnterApp() { }
            public void OnEnterBrowser(string browserID) { }
            public void OnExitApp() { }
            public void OnExitBrowser(string browserID) { }
            public void RecordBKMKCkAppCentreEvent() { }
            public void RecordCkBookmarkEvent(string browserID, JObject recommendBkmk) { }
            /// <summary>
            /// For the data {"n":3} this records "count open_shop 3", so the page's object reaches
            /// the helper as sent.
            /// </summary>
            public void RecordCountEvent(string key, JObject data) => Events.Add("count " + key + " " + data["n"]);
            /// <summary>
            /// Only key and tag are kept; the data object and the browser id are not checked.
            /// </summary>
            public void RecordEndTimeEvent(string key, string tag, JObject data, string browserId) => Events.Add("end " + key + " " + tag);
            public void RecordEnterPageEvent(string key, string tag, JObject data, string browserId) { }
            public void RecordException(string msg, bool unhandled, Dictionary<string, string> data) { }
            public void RecordExitPageEvent(string key, string tag, string browserId) { }
            public void RecordHttpRequestEndEvent(string requestKey, string url, string statusCode, string originalPostData) { }
            public void RecordHttpRequestStartEvent(string key) { }
            public void RecordStartTimeEvent(string key, string tag, string browserId) => Events.Add("start " + key + " " + tag);
            public void SetChannelId(string channelId, string channelType) { }
        }

        [Fact]
        public void AnalysisModule_RecordsThePagesEventsThroughTheAnalysisHelper()
        {
            var analysis = new Analysis();
            // The helper goes in the third slot; RegisterAll then registers every module in the
            // assembly that holds BaseNativeModule.
            NativeIMP.Init(null, null, analysis, null, null, null, null);
            host.RegisterAll(typeof(BaseNativeModule).Assembly);

            // The arguments are [key, data] for a count, [key, tag] for a start and [key, tag,
            // data] for an end; this first call's answer is not looked at.
            host.Call("AnalysisModule", "RecordCountEvent", "[\"open_shop\",{\"n\":3}]");
            Call("AnalysisModule", "RecordStartTimeEvent", "[\"visit\",\"t1\"]");
            Call("AnalysisModule", "RecordEndTimeEvent", "[\"visit\",\"t1\",{}]");
            // Reset before the assertion, so a mismatch still leaves no helper installed.
            NativeIMP.Init(null, null, null, null, null, null, null);

            Assert.Equal(new[] { "count open_shop 3", "start visit t1", "end visit t1" }, analysis.Events);
        }

        [Fact]
        public void AnalysisModule_GivesThePageTheClientsAnalysisProperties()
        {
            // Uses the client's real helper, so the properties come from its code rather than from
            // a recorder.
            NativeIMP.Init(null, null, new SuperBrowser.Helper.SensorsAnalysisHelper(), null, null, null, null);
            host.Register(new AnalysisModule());

            // Takes no arguments; the answer's Value is the session object itself.
            JToken session = Call("AnalysisModule", "GetClientSession", "[]").Value;
            NativeIMP.Init(null, null, null, null, null, null, null);
            Assert.Equal("windows", (string)session["syleza_platform"]);
            // The device id the page gets is the one in BaseConfig.UUId.
            Assert.Equal(BaseConfig.UUId, (string)session["syleza_client_device_id"]);
        }

        [Fact]
        public void StorageModule_StoresKeysAndRunsParameterizedSql()
        {
            // The SQLite engine goes in the seventh slot; DatabasePath then puts the database file
            // inside this test's folder.
            CommonNativeIMP.Init(null, null, null, null, null, null, new WinSuperBrowserShared.NativeSQLLite(), null);
            NativeSQLliteManager.DatabasePath = dir;
            host.Register(new StorageModule());

            host.Call("Storage", "SetLocalStorage", "[\"theme\",\"dark\"]");
            // The store ids travel as one comma-separated string, and the module answers by
            // queuing a callback to the page.
            host.Call("Storage", "OnHistoryGarlaTraIdsChange", "[\"7,9\"]");
            Assert.Equal("dark", (string)Call("Storage", "GetLocalStorage", "[\"theme\"]").Value["value"]);
            // Single fails on no such callback and on two, so the change must be pushed exactly
            // once.
            Assert.Equal("7,9", (string)host.JSCallbacks.Single(c => c.Key == "global.historyGarlaTraIds.callback_set").Value["storeIds"]);
            // A null second argument runs the statement with no parameters.
            Call("Storage", "RunSql", "[\"CREATE TABLE files (id INTEGER, name TEXT)\", null]");
            // RunSql answers with the affected row count as a long. The quote in "a'b.txt" goes in
            // as a parameter value, not as SQL text.
            Assert.Equal(1L, (long)Call("Storage", "RunSql", "[\"INSERT INTO files VALUES (@id, @name)\", {\"@id\":1,\"@name\":\"a'b.txt\"}]").Value);
            Call("Storage", "RunSql", "[\"INSERT INTO files VALUES (@id, @name)\", {\"@id\":2,\"@name\":\"c.txt\"}]");
            // Select hands back its rows as a JSON string under "rows", so it is parsed a second
            // time.
            var rows = JArray.Parse((string)Call("Storage", "Select", "[\"SELECT name FROM files WHERE id = @id\", {\"@id\":1}]").Value["rows"]);
            Assert.Equal("a'b.txt", (string)Assert.Single(rows)["name"]);
            // A statement on a missing table comes back as an Error in the answer rather than as a
            // thrown exception.
            Assert.NotNull(Call("Storage", "RunSql", "[\"INSERT INTO nowhere VALUES (1)\", null]").Error);
        }

        [Fact]
        public void ShopReportAndStorageModules_PostToTheServer()
        {
            // TickCount & 1023 keeps only the low ten bits (0 to 1023), so the port lies between
            // 46000 and 47023. A TickCount of 5000, for example, gives 904 and port 46904.
            using (var server = new VendorServer.VendorServer(46000 + (Environment.TickCount & 1023)))
            {
                Directory.CreateDirectory(Path.Combine(dir, "data", "manual"));
                // SGBaseApi in this file is where the module finds its server.
                File.WriteAllText(Path.Combine(dir, "data", "manual", "devServer.xml"), "<DevServerInfo><SGBaseApi>" + server.Url + "</SGBaseApi></DevServerInfo>");
                // Static and read by the module, which is why this class runs in the serial
                // collection.
                Global.CONFIGPATH = dir;
                host.Register(new ShopReportModule());

                JToken data = Call("ShopBugReport", "PluginPeportPut", "[\"E01\",\"shop\",\"trace\",2]").Value;
                Assert.Equal("shop", (string)data["name"]);
                // The type is passed as the number 2 and comes back from the server as the string
                // "2".
                Assert.Equal("2", (string)data["type"]);

                host.Register(new StorageModule());
                // The single argument is itself a JSON string holding an array, hence the doubled
                // escapes. It is read back unchanged.
                Call("Storage", "SetAppInstallData", "[\"[\\\"app1\\\"]\"]");
                Assert.Equal("[\"app1\"]", (string)Call("Storage", "GetAppInstallData", "[]").Value);
            }
            // The server is disposed by now but the module is still registered, so the same call
            // fails with API_ERROR.
            Assert.Equal(NativeModuleError.API_ERROR, Call("ShopBugReport", "PluginPeportPut", "[\"E01\",\"shop\",\"trace\",2]").Code);
        }

        [Fact]
        public void MultipleAppModule_StartsACopyOfTheHelperWithTheLogin()
        {
            UIHelper.CachePath = Path.Combine(dir, "helper");
            UIHelper.TempPath = dir;
            Directory.CreateDirectory(UIHelper.CachePath);
            // The helper executable is taken from the test's output folder and placed where
            // UIHelper looks for it.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cpropassist.exe"), Path.Combine(UIHelper.CachePath, "cpropassist.exe"));
            host.Register(new MultipleAppModule());

            Assert.True((bool)Call("multipleapp", "OpenApp", "[\"c1\",{\"token\":\"t1\"}]").Value["result"]);
            // The started copy writes its arguments and login here. It runs on its own, so the
            // loop waits up to 100 × 100 ms, about 10 s, for the file.
            string login = Path.Combine(dir, "app", "c1", "login.json");
            for (int i = 0; i < 100 && !File.Exists(login); i++)
                Thread.Sleep(100);
            var started = JObject.Parse(File.ReadAllText(login));
            // The copy is started with this single argument, spelled as the module spells it.
            Assert.Equal("/mutiple=true", (string)started["args"]);
            Assert.Equal("t1", (string)started["login"]["token"]);
            // An id of "../c2" gives this error string instead of a result.
            Assert.Equal("启动失败", Call("multipleapp", "OpenApp", "[\"../c2\",{}]").Error);
        }
    }
}
