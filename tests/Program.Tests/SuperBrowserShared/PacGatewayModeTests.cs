/*
 * Copies core.exe and Newtonsoft.Json.dll from the test output into the folder
 * PathUtil.GetCurrentDirectoryXBit names, then starts that core through PacGatewayMode directly or
 * through AccelerationModule called via CefHost.ModuleHost. The core writes its log to the
 * workbench folder, with one line per pipe command ("PIPE <name> <json>") and per API call ("API
 * <path> ..."), and the tests read it back. The SshServer fixture is used only for its web side,
 * reached through the core's SOCKS port. Gateway rules live in PacGatewayMode's private static
 * dictionaries "hosts" and "addressHosts", which are read by reflection.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using SuperBrowserShared.Model;
using SuperBrowserShared.Util;
using Xunit;

namespace Program.Tests.SuperBrowserShared
{
    // PacGatewayMode starts the gateway core stand-in (stubs/GatewayCore, copied to where the client
    // keeps core.exe) and drives it over its pipe; the stand-in logs what it receives.
    public class PacGatewayModeTests : IClassFixture<SshServer>
    {
        private readonly SshServer web;

        public PacGatewayModeTests(SshServer web)
        {
            this.web = web;
        }

        /// <summary>
        /// Creates the folder first because File.Copy does not create it; overwrite is on so a
        /// rerun replaces files left by an earlier run.
        /// </summary>
        private static void CopyCore()
        {
            var dir = PathUtil.GetCurrentDirectoryXBit("");
            Directory.CreateDirectory(dir);
            foreach (var file in new[] { "core.exe", "Newtonsoft.Json.dll" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(dir, file), true);
        }

        // The page's Acceleration module starts and stops the workbench proxy (this core) and reads its state
        [Fact]
        public void AccelerationModule_StartsAndStopsTheWorkbenchProxy()
        {
            CopyCore();
            var host = new CefHost.ModuleHost();
            host.Register(new global::SuperBrowserShared.Modules.AccelerationModule());
            // Each call returns a result whose Wait must report completion before Value, cast to
            // bool here, is read.
            Func<bool> status = () => { var p = host.Call("AccelerationModule", "GetWorkbenchProxyStatus", "[]"); Assert.True(p.Wait()); return (bool)p.Value; };
            try
            {
                // The flag goes as the string "true" inside a JSON argument array.
                Assert.True(host.Call("AccelerationModule", "WorkbenchProxyEnable", "[\"true\"]").Wait());
                // The core starts asynchronously, so the status is polled for up to 150 × 100 ms =
                // 15 s.
                for (int i = 0; i < 150 && !status(); i++) Thread.Sleep(100);
                Assert.True(status());
                var domains = host.Call("AccelerationModule", "WelvozoDomains", "[]");
                Assert.True(domains.Wait());
                Assert.Equal(PacGatewayMode.WelvozoDomainList, domains.Value.ToObject<string[]>());
            }
            finally
            {
                // Disabling in finally stops the core even after a failed assertion; the status is
                // checked once the finally block has run.
                Assert.True(host.Call("AccelerationModule", "WorkbenchProxyEnable", "[\"false\"]").Wait());
            }
            Assert.False(status());
        }

        [Fact]
        public void CoreIsConfiguredOverItsPipeForwardsAndRemovesABrowsersRules()
        {
            CopyCore();
            var log = Path.Combine(TempDataManager.SuperBrowserWorkbenchFolder(ProductDefine.product_code), "core_log.txt");
            // Deleted so the log only holds lines from this run.
            File.Delete(log);
            // a site database beside the core, with no AppData copy matching the expected hash
            var sites = PathUtil.GetCurrentDirectoryXBit("geosite-simple.db");
            // Its path, not its contents, is checked later in the StartCore data.
            File.WriteAllText(sites, "sites");
            var pac = PacGatewayMode.GetInstance();
            pac.Start();
            // The second Start is deliberate: the log check below expects exactly one StartCore,
            // so a repeat call must not start the core again.
            pac.Start();
            try
            {
                for (int i = 0; i < 150 && !pac.enable_proxy; i++) Thread.Sleep(100);
                Assert.True(pac.enable_proxy);
                Assert.True(pac.TestSpeed(pac.namePipe));
                var port = int.Parse(pac.pacUrl.Split(':')[1]);
                Assert.EndsWith("hello /via-core", web.GetThroughSocks("127.0.0.1", port, "/via-core"));

                // Pointing the web API base at the core puts API calls such as removeProxy into
                // its log; the value is reset in finally.
                ProductDefine.global_web_url = "http://" + pac.pacUrl + "/";
                var rules = (System.Collections.IDictionary)typeof(PacGatewayMode).GetField("hosts", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
                // Two gateways under different tags and ids; the host of each url becomes a rule
                // key.
                PacGatewayMode.OnSetGateway(Newtonsoft.Json.Linq.JObject.Parse("{\"id\":7,\"url\":\"https://shop.example/a\",\"is_smart\":false,\"is_ip_r\":false}"), "tag-21");
                PacGatewayMode.OnSetGateway(Newtonsoft.Json.Linq.JObject.Parse("{\"id\":8,\"url\":\"https://erp.example/b\",\"is_smart\":false,\"is_ip_r\":false}"), "tag-22");
                Assert.True(rules.Contains("shop.example"));
                // an address gets its derived link name as a rule too
                var addressRules = (System.Collections.IDictionary)typeof(PacGatewayMode).GetField("addressHosts", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
                // With an empty url the address is used: its host is kept as written
                // ("Crm.example"), and a second rule joins the link GenerateLink makes from it
                // with the host in lower case.
                PacGatewayMode.OnSetGateway(Newtonsoft.Json.Linq.JObject.Parse("{\"id\":9,\"url\":\"\",\"address\":\"Crm.example:8080/c\",\"is_smart\":false,\"is_ip_r\":false}"), "tag-23");
                Assert.True(addressRules.Contains("Crm.example"));
                Assert.True(addressRules.Contains(UrlUtil.GenerateLink("Crm.example") + ".crm.example"));
                // Removing tag-21's gateway 7 leaves tag-22's rule for erp.example, and sends a
                // single removeProxy call naming tag-21.
                PacGatewayMode.RemoveAllGateway("tag-21", 7);
                Assert.True(rules.Contains("erp.example"));
                var lines = File.ReadAllLines(log);
                // Keeps the PIPE lines and takes the second space-separated word, the command
                // name; the exact sequence shows StartCore was sent only once.
                Assert.Equal(new[] { "StartCore", "StartAccelerationMode", "TestSpeed" }, lines.Where(l => l.StartsWith("PIPE ")).Select(l => l.Split(' ')[1]));
                // "PIPE StartCore " is 15 characters, so the rest of the line is the JSON, whose
                // Data.geo_site_path must be the file written above.
                Assert.Equal(sites, (string)Newtonsoft.Json.Linq.JObject.Parse(lines.First(l => l.StartsWith("PIPE StartCore ")).Substring(15))["Data"]["geo_site_path"]);
                var removed = Assert.Single(lines, l => l.StartsWith("API /v1/browser/removeProxy "));
                Assert.Contains("\"BrowserCPDataTag\": \"tag-21\"", removed);
            }
            finally
            {
                pac.Stop();
                ProductDefine.global_web_url = null;
            }
        }

        [Fact]
        public void BrowserLaunchConfigCarriesTheGatewayPathOnlyWhenEnabled()
        {
            // With the gateway enabled, the launch config carries WorkbenchNetPath, which sits
            // under the workbench net folder in a "SuperBrowser_v" directory, and marks the
            // address bar read-only; with it disabled there is no path.
            var config = PacGatewayMode.GetGatewayConfigForBrowser(null, true);
            Assert.Equal(PacGatewayMode.WorkbenchNetPath, (string)config["gateway_net_path"]);
            Assert.StartsWith(Path.Combine(Folder.GetWorkbenchNetPath(), "SuperBrowser_v"), PacGatewayMode.WorkbenchNetPath);
            Assert.True((bool)config["go_url_read_only"]);
            Assert.Null(PacGatewayMode.GetGatewayConfigForBrowser(null, false)["gateway_net_path"]);
        }
    }
}
