using System;
using System.IO;
using System.Linq;
using CefHost;
using Newtonsoft.Json.Linq;
using SuperBrowserShared.Model;
using SuperBrowserShared.Modules;
using Xunit;

namespace Program.Tests.SuperBrowserShared
{
    // Cookie, Acceleration, VpsProxy and Analysis called through the browser host stand-in as a page calls them.
    // Shares SuperBrowserAppInfo.Root with the browser manager and cookie tests.
    [Collection("SuperBrowserAppInfo")]
    public class ModulesFilledTests
    {
        private readonly ModuleHost host = new ModuleHost();

        /// <summary>
        /// Fails the test if the promise is not settled by Wait; callers then read Value, Error or
        /// Code.
        /// </summary>
        private Promise Call(string module, string method, string args)
        {
            Promise promise = host.Call(module, method, args);
            Assert.True(promise.Wait());
            return promise;
        }

        [Fact]
        public void CookieModule_SetsReplacesAndRemovesACookieInTheLocalFile()
        {
            // A fresh root each run, so cookie.json starts empty. The collection keeps the other
            // tests that set Root from running at the same time.
            SuperBrowserAppInfo.Root = Path.Combine(Path.GetTempPath(), "ck20_" + Guid.NewGuid().ToString("N"));
            host.Register(new CookieModule());
            Call("CookieModule", "SetCookies", "[{\"name\":\"sid\",\"value\":\"a1\",\"domain\":\"shop.example\"}]");
            Call("CookieModule", "SetCookies", "[{\"name\":\"lang\",\"value\":\"en\",\"domain\":\"shop.example\"}]");
            // Setting sid again replaces its value and puts it after lang, as the next assertion
            // shows: lang is first and sid (value a2) is second.
            Assert.True((bool)Call("CookieModule", "SetCookies", "[{\"name\":\"sid\",\"value\":\"a2\",\"domain\":\"shop.example\"}]").Value);
            string path = Path.Combine(DataPathHelper.GetAppDataDirectory(), "Data", "cookie.json");
            var saved = JArray.Parse(File.ReadAllText(path));
            Assert.Equal(new[] { "lang", "a2" }, new[] { (string)saved[0]["name"], (string)saved[1]["value"] });

            Call("CookieModule", "RemoveCookites", "[{\"name\":\"lang\",\"domain\":\"shop.example\"}]");
            Assert.Equal("sid", (string)JArray.Parse(File.ReadAllText(path)).Single()["name"]);
            // A cookie with no name or domain comes back as an error, not as false.
            Assert.NotNull(Call("CookieModule", "SetCookies", "[{\"value\":\"x\"}]").Error);
        }
    
        [Fact]
        public void VpsProxyModule_StartsSbProxyAndImportsAnAddress()
        {
            Directory.CreateDirectory(VpsProxyModule.ProxyPath);
            // Overwrites so that a rerun doesn't fail on the copy left by an earlier run.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SbProxy.exe"), VpsProxyModule.ProxyServiceApp, true);
            host.Register(new VpsProxyModule());
            // Nothing is connected before InitService runs.
            Assert.False((bool)Call("VpsProxyModule", "IsContented", "[]").Value);

            var init = Call("VpsProxyModule", "InitService", "[false]");
            // Passing init.Error as the message shows why the start failed.
            Assert.True(init.Error == null && (bool)init.Value, init.Error);
            Assert.True((bool)Call("VpsProxyModule", "ImportIp", "[\"127.0.0.1:1080\"]").Value);
            // An address that can't be parsed gives an error rather than false.
            Assert.NotNull(Call("VpsProxyModule", "ImportIp", "[\"not an address\"]").Error);
            Assert.True((bool)Call("VpsProxyModule", "IsContented", "[]").Value);
        }
    
        [Fact]
        public void AccelerationModule_CreateNewTabOpensTheWorkbench()
        {
            string root = Path.Combine(Path.GetTempPath(), "wb20_" + Guid.NewGuid().ToString("N"));
            BrowserManagerModelTests.InstallCore(root);
            global::SuperBrowserCommonShared.Helpers.TaskHelpers.Init(false);
            BrowserManagerModel.Init();
            host.Register(new AccelerationModule());
            try
            {
                Assert.True((bool)Call("AccelerationModule", "CreateNewTab", "[]").Value);
                // Waits up to 150 × 100 ms = 15 s for profile "-1" to get a process id.
                // CreateNewTab returns before the browser has started.
                for (int i = 0; i < 150 && !(BrowserManagerModel.FindBrowserProfile("-1", 0)?.Pid > 0); i++) System.Threading.Thread.Sleep(100);
                Assert.True(BrowserManagerModel.FindBrowserProfile("-1", 0)?.Pid > 0);
            }
            finally
            {
                // Runs even when an assertion fails, so no browser process outlives the test.
                BrowserManagerModel.CloseAllWebBrowser(0);
            }
        }
    }
}
