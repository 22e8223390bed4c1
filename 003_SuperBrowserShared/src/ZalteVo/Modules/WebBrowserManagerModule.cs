/*
 * Bridges a script front end to native work for browser profiles. Each launch method builds a
 * StarBrowseInfo from a profile id, proxy JSON and URL, queues a license check on the foreground
 * queue, and on approval records the id as running before handing it to one of several runner
 * classes. Other methods open management tabs, delete profile cache, session and user-data folders
 * on the background queue, or return fixed and server-fetched data. Results go back through an
 * IPromise, settled on the foreground queue in the queued paths. Runners report through the
 * IBrowserObserver callbacks, which write a static per-profile state map that
 * GetGarlaTraStatusList reads.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using RaltaTiaBllRelease;
using RaltaTiaCommonShared;
using RaltaTiaCommonShared.Browser;
using SuperBrowserShared.Modules;
using ZalteVo.Driver;
using ZalteVo.Extensions;
using ZalteVo.Http;
using ZalteVo.LResourcesApi;
using ZalteVo.Model;
using ZalteVo.Platform;
using ZalteVo.Proxy;
using ZalteVo.Utils;
using ZalteVo.WebRTC; 
namespace ZalteVo.Modules
{
    /// <summary>
    /// Native bridge for profile browsers. The IBrowserObserver callbacks below record each
    /// profile's open state in a static map, which GetGarlaTraStatusList reports.
    /// </summary>
    public class WebBrowserManagerModule : BaseNativeModule, IBrowserObserver
    {
        public WebBrowserManagerModule() : base()
        {
        }
        public override string Name { get; } = "WebBrowserManagerModule";
        /// <summary>
        /// Builds the launch record shared by OpenWebBrowserExtended and OpenWebBrowserWebRTCModel;
        /// the other launch methods repeat these same steps inline. isNewTab defaults to false, so
        /// callers that omit it get the same record as the three-argument launch methods.
        /// </summary>
        private StarBrowseInfo CreateStarBrowseInfo(string browserId, string jsonProxyInfo, string launchUrl, bool isNewTab = false)
        {
            WebKitProxyInfo proxyInfo = null;
            // The boolean result of TryParseObject is not checked, so ProxyInfo is whatever the
            // out value holds after a failed parse, for example on empty or malformed proxy JSON,
            // and the launch goes ahead regardless.
            JsonSerializationHelper.TryParseObject<WebKitProxyInfo>(jsonProxyInfo, out proxyInfo);
            StarBrowseInfo browseInfo = new StarBrowseInfo();
            browseInfo.BrowserId = browserId;
            browseInfo.ProxyInfo = proxyInfo;
            browseInfo.LaunchUrl = launchUrl;
            browseInfo.IsNewTab = isNewTab;
            return browseInfo;
        }
        /// <summary>
        /// Launches a profile with the StarBrowseRunning runner. The record is built on the
        /// caller's thread, and the license check and launch run later on the foreground queue.
        /// When CheckHaveMore reports false, nothing is started and the caller gets no reply.
        /// </summary>
        [NativeMethod]
        public void OpenWebBrowser(string browserId, string jsonProxyInfo, string launchUrl)
        {
            WebKitProxyInfo proxyInfo = null;
            JsonSerializationHelper.TryParseObject<WebKitProxyInfo>(jsonProxyInfo, out proxyInfo);
            StarBrowseInfo browseInfo = new StarBrowseInfo();
            browseInfo.BrowserId = browserId;
            browseInfo.ProxyInfo = proxyInfo;
            browseInfo.LaunchUrl = launchUrl;
            Task.RunOnForegroundQuene(() =>
            {
                // CheckHaveMore answers through a callback, and the launch happens only inside it,
                // so no runner code runs before the check has returned true.
                LicenseChecker.CheckHaveMore(browserId, (result) =>
                {
                    if (result)
                    {
                        // The id is added to the running set before the runner is called, so it is
                        // already counted when the runner starts reporting back through this
                        // module's observer callbacks.
                        LicenseChecker.AddRunningId(browserId);
                        // Passing this registers the module as the IBrowserObserver, which is how
                        // OnOpenSucceedBrowser, OnRunningBrowser and the other callbacks fill the
                        // state map for this profile.
                        StarBrowseRunning.RunWebBrowser(browseInfo, this);
                    }
                });
            });
        }
        /// <summary>
        /// Same flow as the three-argument overload, except that IsNewTab is copied into the launch
        /// record before it reaches StarBrowseRunning.
        /// </summary>
        [NativeMethod]
        public void OpenWebBrowser(string browserId, string jsonProxyInfo, string launchUrl, bool isNewTab)
        {
            WebKitProxyInfo proxyInfo = null;
            JsonSerializationHelper.TryParseObject<WebKitProxyInfo>(jsonProxyInfo, out proxyInfo);
            StarBrowseInfo browseInfo = new StarBrowseInfo();
            browseInfo.BrowserId = browserId;
            browseInfo.ProxyInfo = proxyInfo;
            browseInfo.LaunchUrl = launchUrl;
            browseInfo.IsNewTab = isNewTab;
            Task.RunOnForegroundQuene(() =>
            {
                LicenseChecker.CheckHaveMore(browserId, (result) =>
                {
                    if (result)
                    {
                        LicenseChecker.AddRunningId(browserId);
                        StarBrowseRunning.RunWebBrowser(browseInfo, this);
                    }
                });
            });
        }
        /// <summary>
        /// Like OpenWebBrowser, but it takes an optional JObject whose "startThreadId" value is
        /// copied into the record before launch. A null data leaves StartThreadId at whatever
        /// StarBrowseInfo gives it by default.
        /// </summary>
        [NativeMethod]
        public void OpenWebBrowserExtended(string browserId, string jsonProxyInfo, string launchUrl, JObject data)
        {
                StarBrowseInfo browseInfo = CreateStarBrowseInfo(browserId, jsonProxyInfo, launchUrl, false);
                Task.RunOnForegroundQuene(() =>
                {
                    LicenseChecker.CheckHaveMore(browserId, (result) =>
                    {
                        // The thread id is written inside the license callback, ahead of the
                        // result test, so it is set on the record even when the check then refuses
                        // the launch.
                        if (data != null)
                        {
                            // GetIntFromJson is called with -1 as its default argument, so a data
                            // object without "startThreadId" results in a StartThreadId of -1.
                            int startThreadId = JsonUtils.GetIntFromJson(data, "startThreadId", -1);
                            browseInfo.StartThreadId = startThreadId;
                        }
                        if (result)
                        {
                            LicenseChecker.AddRunningId(browserId);
                            StarBrowseRunning.RunWebBrowser(browseInfo, this);
                        }
                    });
                });
        }
        /// <summary>
        /// Same license-gated flow as OpenWebBrowser, but the approved launch goes to
        /// StarFirefoxBrowseRunning instead of StarBrowseRunning.
        /// </summary>
        [NativeMethod]
        public void OpenFireFoxWebBrowser(string browserId, string jsonProxyInfo, string launchUrl)
        {
            WebKitProxyInfo proxyInfo = null;
            JsonSerializationHelper.TryParseObject<WebKitProxyInfo>(jsonProxyInfo, out proxyInfo);
            StarBrowseInfo browseInfo = new StarBrowseInfo();
            browseInfo.BrowserId = browserId;
            browseInfo.ProxyInfo = proxyInfo;
            browseInfo.LaunchUrl = launchUrl;
            Task.RunOnForegroundQuene(() =>
            {
                LicenseChecker.CheckHaveMore(browserId, (result) =>
                {
                    if (result)
                    {
                        LicenseChecker.AddRunningId(browserId);
                        StarFirefoxBrowseRunning.RunWebBrowser(browseInfo, this);
                    }
                });
            });
        }
        /// <summary>
        /// Firefox runner variant that also copies IsNewTab into the launch record.
        /// </summary>
        [NativeMethod]
        public void OpenFireFoxWebBrowser(string browserId, string jsonProxyInfo, string launchUrl, bool isNewTab)
        {
            WebKitProxyInfo proxyInfo = null;
            JsonSerializationHelper.TryParseObject<WebKitProxyInfo>(jsonProxyInfo, out proxyInfo);
            StarBrowseInfo browseInfo = new StarBrowseInfo();
            browseInfo.BrowserId = browserId;
            browseInfo.ProxyInfo = proxyInfo;
            browseInfo.LaunchUrl = launchUrl;
            browseInfo.IsNewTab = isNewTab;
            Task.RunOnForegroundQuene(() =>
            {
                LicenseChecker.CheckHaveMore(browserId, (result) =>
                {
                    if (result)
                    {
                        LicenseChecker.AddRunningId(browserId);
                        StarFirefoxBrowseRunning.RunWebBrowser(browseInfo, this);
                    }
                });
            });
        }
        [NativeMethod]
        public void OpenDemoWebBrowser(string browserId)
        {
        }
        /// <summary>
        /// Same license-gated flow, but the approved record goes to
        /// StarNewThreadBrowseRunning.TryRunWebBrowser, with this module again passed as the
        /// observer.
        /// </summary>
        [NativeMethod]
        public void OpenWebBrowserIntermediaryModel(string browserId, string jsonProxyInfo, string launchUrl)
        {
            WebKitProxyInfo proxyInfo = null;
            JsonSerializationHelper.TryParseObject<WebKitProxyInfo>(jsonProxyInfo, out proxyInfo);
            StarBrowseInfo browseInfo = new StarBrowseInfo();
            browseInfo.BrowserId = browserId;
            browseInfo.ProxyInfo = proxyInfo;
            browseInfo.LaunchUrl = launchUrl;
            Task.RunOnForegroundQuene(() =>
            {
                LicenseChecker.CheckHaveMore(browserId, (result) =>
                {
                    if (result)
                    {
                        LicenseChecker.AddRunningId(browserId);
                        StarNewThreadBrowseRunning.TryRunWebBrowser(browseInfo, this);
                    }
                });
            });
        }
        /// <summary>
        /// Skips StarBrowseInfo: the raw startinfo object goes straight to
        /// StarRunningExcludeBrowserManager after the license check. Unlike the other launch
        /// methods, no observer is passed, so the shown callbacks are not handed to that runner
        /// here.
        /// </summary>
        [NativeMethod]
        public void OpenWebBrowserAutomationModel(string browserId, JObject startinfo)
        {
            Task.RunOnForegroundQuene(() =>
            {
                LicenseChecker.CheckHaveMore(browserId, (result) =>
                {
                    if (result)
                    {
                        LicenseChecker.AddRunningId(browserId);
                        StarRunningExcludeBrowserManager.RunWebBrowser(startinfo);
                    }
                });
            });
        }
        /// <summary>
        /// Overload that does not call any runner. After the license check it copies every key of
        /// startinfo into the shared BrowserStartConfig instance and then raises two script
        /// notifications.
        /// </summary>
        [NativeMethod]
        public void OpenWebBrowser(string browserId, JObject startinfo)
        {
            Task.RunOnForegroundQuene(() =>
            {
                LicenseChecker.CheckHaveMore(browserId, (result) =>
                {
                    if (result)
                    {
                        LicenseChecker.AddRunningId(browserId);
                        // ToKeyValue walks startinfo and writes each pair through
                        // BrowserStartConfig.Instance.Set, so keys already present in that
                        // singleton are set again with the new values.
                        startinfo.ToKeyValue((k, v) =>
                        {
                            BrowserStartConfig.Instance.Set(k, v);
                        });
                        // The started notification, which carries the profile id, is sent before
                        // the ready notification, and both are sent only after all config values
                        // have been written.
                        NativeMethodInvoker.NotifyJavascript("WorkerCallMachine.handleStarted", browserId);
                        NativeMethodInvoker.NotifyJavascript("WorkerCallMachine.ready");
                    }
                });
            });
        }
        /// <summary>
        /// Same license-gated flow, using CreateStarBrowseInfo with isNewTab left false and
        /// StarWebRTCBrowseRunning as the runner.
        /// </summary>
        [NativeMethod]
        public void OpenWebBrowserWebRTCModel(string browserId, string jsonProxyInfo, string launchUrl)
        {
            StarBrowseInfo browseInfo = CreateStarBrowseInfo(browserId, jsonProxyInfo, launchUrl);
            Task.RunOnForegroundQuene(() =>
            {
                LicenseChecker.CheckHaveMore(browserId, (result) =>
                {
                    if (result)
                    {
                        LicenseChecker.AddRunningId(browserId);
                        StarWebRTCBrowseRunning.RunWebBrowser(browseInfo, this);
                    }
                });
            });
        }
        /// <summary>
        /// Deletes a profile's user data folder; with keepCookie its cookie store outlives the wipe.
        /// </summary>
        private static void DeleteUserDataDir(string userDataDir, bool keepCookie)
        {
            // The cookie store path is fixed relative to the profile folder: for a userDataDir of
            // P it is P/Default/Cookies.
            string cookies = Path.Combine(userDataDir, "Default", "Cookies");
            // The cookie file is read fully into memory before the tree is deleted; when
            // keepCookie is false or the file is absent, kept is null and nothing is written back.
            byte[] kept = keepCookie && File.Exists(cookies) ? File.ReadAllBytes(cookies) : null;
            // Recursive delete removes the whole profile folder, the cookie file included. If this
            // throws, the method exits before the write-back, and the caller's catch records the
            // failure.
            Directory.Delete(userDataDir, true);
            if (kept != null)
            {
                // The Default folder no longer exists after the delete, so it is recreated before
                // the saved bytes are written back, leaving a profile folder that holds only the
                // cookie file.
                Directory.CreateDirectory(Path.GetDirectoryName(cookies));
                File.WriteAllBytes(cookies, kept);
            }
        }

        /// <summary>
        /// Joins a base URL and a path with exactly one slash between them, when at most one side
        /// has a slash at the seam. Examples: "a/" with "/b" gives "a/b", "a" with "b" gives "a/b",
        /// "a/" with "b" gives "a/b". Both arguments are dereferenced, so neither may be null.
        /// </summary>
        private string MergeUrl(string baseUrl, string path)
        {
            if (baseUrl.EndsWith("/"))
            {
                if (path.StartsWith("/"))
                {
                    path = path.Substring(1);
                }
            }
            else
            {
                if (!path.StartsWith("/"))
                {
                    path = "/" + path;
                }
            }
            return $"{baseUrl}{path}";
        }
        /// <summary>
        /// Opens the management view as a tab built from the FBrowserManagement form, at the base
        /// URL for type joined with path, and resolves the optional promise with true once the tab
        /// call has run on the foreground queue.
        /// </summary>
        [NativeMethod]
        public void OpenBrowserManagement(int type, string path, IPromise promise = null)
        {
            string url = null;
            // The base URL is looked up by type. url starts as null, and MergeUrl needs a non-null
            // base, so type must be one that BrowserManagementConst holds.
            BrowserManagementConst.TryGetValue(type, out url);
            url = MergeUrl(url, path);
            Task.RunOnForegroundQuene(() =>
            {
                // AddOrShow reuses an existing tab keyed "BrowserManagement" if one is open,
                // rather than stacking another tab.
                FormTagOpeartions.AddOrShowTabNotCloseForm(typeof(FBrowserManagement), $"Browser Management", $"Browser Management", "bcenter.png", true, url, "BrowserManagement");
                promise?.SetResult(true);
            });
        }
        /// <summary>
        /// Same as the overload above, except that isNewTab true always adds a new tab through
        /// AddTabNotCloseForm instead of reusing an existing one.
        /// </summary>
        [NativeMethod]
        public void OpenBrowserManagement(int type, string path, bool isNewTab, IPromise promise = null)
        {
            string url = null;
            BrowserManagementConst.TryGetValue(type, out url);
            url = MergeUrl(url, path);
            Task.RunOnForegroundQuene(() =>
            {
                if (isNewTab)
                {
                    FormTagOpeartions.AddTabNotCloseForm(typeof(FBrowserManagement), $"Browser Management", $"Browser Management", "bcenter.png", true, url, "BrowserManagement");
                }
                else
                {
                    FormTagOpeartions.AddOrShowTabNotCloseForm(typeof(FBrowserManagement), $"Browser Management", $"Browser Management", "bcenter.png", true, url, "BrowserManagement");
                }
                promise?.SetResult(true);
            });
        }
        /// <summary>
        /// Opens the management view with no promise. action, messageId and callback are packed
        /// into a JSON object that is serialized and placed after '#' in a fixed address, so the
        /// page receives them in the URL fragment.
        /// </summary>
        [NativeMethod]
        public void OpenBrowserManagementNew(string action, string messageId, string callback)
        {
            string url = null;
            JObject json = new JObject();
            json["action"] = action;
            json["messageId"] = messageId;
            json["callback"] = callback;
            // The serialized JSON is inserted as is, without URL encoding, so any characters it
            // contains appear verbatim in the fragment.
            url = $"https://app.profilehub.example/management#{JsonConvert.SerializeObject(json)}";
            Task.RunOnForegroundQuene(() =>
            {
                FormTagOpeartions.AddOrShowTabNotCloseForm(typeof(FBrowserManagement), $"FBrowserManagement", $"FBrowserManagement", "bcenter.png", true, url, "FBrowserManagement");
            });
        }
        /// <summary>
        /// Fragment-carrying variant whose isNewTab choice works the same way as in the
        /// OpenBrowserManagement overload with isNewTab.
        /// </summary>
        [NativeMethod]
        public void OpenBrowserManagementNew(string action, string messageId, string callback, bool isNewTab)
        {
            string url = null;
            JObject json = new JObject();
            json["action"] = action;
            json["messageId"] = messageId;
            json["callback"] = callback;
            url = $"https://app.profilehub.example/management#{JsonConvert.SerializeObject(json)}";
            Task.RunOnForegroundQuene(() =>
            {
                if (isNewTab)
                {
                    FormTagOpeartions.AddTabNotCloseForm(typeof(FBrowserManagement), $"FBrowserManagement", $"FBrowserManagement", "bcenter.png", true, url, "FBrowserManagement");
                }
                else
                {
                    FormTagOpeartions.AddOrShowTabNotCloseForm(typeof(FBrowserManagement), $"FBrowserManagement", $"FBrowserManagement", "bcenter.png", true, url, "FBrowserManagement");
                }
            });
        }
        /// <summary>
        /// Picks a tab key from substrings of newUrl and then shows or replaces the management tab
        /// for browserID at replaceUrl. A newUrl that matches none of the tests leaves path empty
        /// and the URL unchanged.
        /// </summary>
        [NativeMethod]
        public void ReplaceBrowserTag(string browserID, string newUrl, string replaceUrl)
        {
            string url = replaceUrl;
            string path = "";
            // Tests run in a fixed order and the first match wins. For example, a newUrl
            // containing both "profile?" and "settings?" is keyed "profile?". Moving a test
            // changes which key such URLs get.
            if (newUrl.Contains("profile?"))
            {
                path = "profile?";
            }
            else if (newUrl.Contains("cloud?"))
            {
                path = "cloud?";
            }
            else if (newUrl.Contains("extensions"))
            {
                path = "extensions";
            }
            else if (newUrl.Contains("settings?"))
            {
                path = "settings?";
            }
            else if (newUrl.Contains("collected?"))
            {
                // For "collected?" the target URL can also change: "scene=1" switches it to the
                // fixed recycle-bin profiles page and "scene=2" to the recycle-bin store page. Any
                // other scene keeps replaceUrl.
                path = "collected?";
                if (newUrl.Contains("scene=1"))
                {
                    url = "http://api.profilehub.example/en/management/recyclebin/profiles";
                }
                else if (newUrl.Contains("scene=2"))
                {
                    url = "http://api.profilehub.example/en/management/recyclebin/store";
                }
            }
            else if (newUrl.Contains("dashboard"))
            {
                path = "dashboard";
            }
            else if (newUrl.Contains("members"))
            {
                path = "members";
            }
            else if (newUrl.Contains("groups"))
            {
                path = "groups";
            }
            else if (newUrl.Contains("usertransferlist"))
            {
                path = "usertransferlist";
            }
            else if (newUrl.Contains("change_log?"))
            {
                // This branch matches "change_log?" but stores the key without the trailing '?',
                // unlike the other '?' branches, which keep it.
                path="change_log"; 
            }
            else if (newUrl.Contains("generate?"))
            {
                path = "generate?";
            }
            Task.RunOnForegroundQuene(() =>
            {
                // The same path value is passed in two argument positions, and the tab is always
                // titled Browser Management whichever key was chosen.
                FormTagOpeartions.AddOrShowTabFormHideAndRemove(browserID, url, "BrowserManagement", path, path,$"Browser Management");
            });
        }
        /// <summary>
        /// Removes the tab form registered under browserId, queued on the foreground queue. The
        /// license running set and the state map are not touched here.
        /// </summary>
        [NativeMethod]
        public void CloseWebBrowser(string browserId)  
        {
            Task.RunOnForegroundQuene(() =>
            {
                FormTagOpeartions.RemoveForm(browserId);
            });
        }
        /// <summary>
        /// Deletes a profile's cache, session and user-data folders on the background queue, then
        /// back on the foreground queue either replies with an error or confirms and restarts the
        /// tab. onlyLocal has no effect in this body.
        /// </summary>
        [NativeMethod]
        public void ClearBrowserAndRestart(string browserId, bool onlyLocal, IPromise promise)
        {
            JObject reply = new JObject();
            try
            {
                // The work is queued on the foreground queue, from there moved to the background
                // queue for disk I/O, and then queued back to the foreground queue for the dialog,
                // the restart and the promise.
                Task.RunOnForegroundQuene(() =>
                {
                    Task.RunOnBackgroundQuene(() =>
                    {
                        // The three folder paths come from PlatformUtils per profile id; a folder
                        // that does not exist is skipped, and skipping it does not count as a
                        // failure.
                        string cacheDataDir = PlatformUtils.WebEnvironmentCacheDataDir(browserId);
                        string sessionDataDir = PlatformUtils.WebEnvironmentSessionDataDir(browserId);
                        string userDataDir = PlatformUtils.WebEnvironmentUserDataDir(browserId);
                        bool failed = false;
                        try
                        {
                            // Each directory is removed in its own try block, so a locked or
                            // missing folder does not stop the other two. Failures are recorded,
                            // and the reply then reports an error without restarting.
                            if (Directory.Exists(cacheDataDir))
                            {
                                Directory.Delete(cacheDataDir, true);
                            }
                        }
                        catch { failed = true; }
                        try
                        {
                            if (Directory.Exists(sessionDataDir))
                            {
                                Directory.Delete(sessionDataDir, true);
                            }
                        }
                        catch { failed = true; }
                        try
                        {
                            if (Directory.Exists(userDataDir))
                            {
                                Directory.Delete(userDataDir, true);
                            }
                        }
                        catch { failed = true; }
                        // failed is read here after all three deletes have finished, so a single
                        // failed folder is enough to block the restart.
                        Task.RunOnForegroundQuene(() =>
                        {
                            if (failed)
                            {
                                reply["ret"] = 1;
                                reply["msg"] = "error, browser data could not be cleared";
                                promise.SetResult(reply);
                                return;
                            }
                            // MessageBox.Show is modal, so RestartForm runs only after the user
                            // closes the dialog, and the promise is resolved after that.
                            MessageBox.Show("Browser clear success, we will restart this browser now.", "info", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            FormTagOpeartions.RestartForm(browserId);
                            reply["ret"] = 0;
                            reply["msg"] = "success";
                            promise.SetResult(reply);
                        });
                    });
                });
            }
            catch(Exception ex)
            {
                // This catch wraps only the queuing call; errors inside the queued deletes are
                // caught by the per-folder blocks and reported through failed instead.
                reply["ret"] = 1;
                reply["msg"] = "error, " + ex.Message;
                promise.SetResult(reply);
            }
        }
        /// <summary>
        /// Same three-folder wipe as ClearBrowserAndRestart, but with no dialog and no restart. The
        /// reply is ret 0 with "success", or ret 1 with the error text if any folder failed.
        /// </summary>
        [NativeMethod]
        public void ClearBrowserUserData(string browserId, bool onlyLocal, IPromise promise)
        {
            JObject reply = new JObject();
            try
            {
                Task.RunOnForegroundQuene(() =>
                {
                    Task.RunOnBackgroundQuene(() =>
                    {
                        string cacheDataDir = PlatformUtils.WebEnvironmentCacheDataDir(browserId);
                        string sessionDataDir = PlatformUtils.WebEnvironmentSessionDataDir(browserId);
                        string userDataDir = PlatformUtils.WebEnvironmentUserDataDir(browserId);
                        bool failed = false;
                        try
                        {
                            if(Directory.Exists(cacheDataDir))
                            {
                                Directory.Delete(cacheDataDir, true);
                            }
                        }
                        catch { failed = true; }
                        try
                        {
                            if (Directory.Exists(sessionDataDir))
                            {
                                Directory.Delete(sessionDataDir, true);
                            }
                        }
                        catch { failed = true; }
                        try
                        {
                            if (Directory.Exists(userDataDir))
                            {
                                Directory.Delete(userDataDir, true);
                            }
                        }
                        catch { failed = true; }
                        Task.RunOnForegroundQuene(() =>
                        {
                            // ret follows a zero-is-success convention here, unlike
                            // GetWebsitesList and OnSavePassword, which reply with ret 1.
                            reply["ret"] = failed ? 1 : 0;
                            reply["msg"] = failed ? "error, browser data could not be cleared" : "success";
                            promise.SetResult(reply);
                        });
                    });
                });
            }
            catch (Exception ex)
            {
                reply["ret"] = 1;
                reply["msg"] = "error, " + ex.Message;
                promise.SetResult(reply);
            }
        }
        /// <summary>
        /// Runs the three-folder wipe for each id in turn. failed is shared across the loop, so one
        /// bad profile makes the whole batch report ret 1, while the remaining profiles are still
        /// cleared. A single reply is sent for the whole batch.
        /// </summary>
        [NativeMethod]
        public void BatchClearBrowserUserData(string [] browserIds, bool onlyLocal, IPromise promise)
        {
            JObject reply = new JObject();
            try
            {
                Task.RunOnForegroundQuene(() =>
                {
                    Task.RunOnBackgroundQuene(() =>
                    {
                        bool failed = false;
                        // Ids are processed sequentially on one background callback, so a large
                        // batch settles the promise only after every folder of every id has been
                        // handled.
                        foreach (var browserId in browserIds)
                        {
                            string cacheDataDir = PlatformUtils.WebEnvironmentCacheDataDir(browserId);
                            string sessionDataDir = PlatformUtils.WebEnvironmentSessionDataDir(browserId);
                            string userDataDir = PlatformUtils.WebEnvironmentUserDataDir(browserId);
                            try
                            {
                                if (Directory.Exists(cacheDataDir))
                                {
                                    Directory.Delete(cacheDataDir, true);
                                }
                            }
                            catch { failed = true; }
                            try
                            {
                                if (Directory.Exists(sessionDataDir))
                                {
                                    Directory.Delete(sessionDataDir, true);
                                }
                            }
                            catch { failed = true; }
                            try
                            {
                                if (Directory.Exists(userDataDir))
                                {
                                    Directory.Delete(userDataDir, true);
                                }
                            }
                            catch { failed = true; }
                        }
                        Task.RunOnForegroundQuene(() =>
                        {
                            reply["ret"] = failed ? 1 : 0;
                            reply["msg"] = failed ? "error, browser data could not be cleared" : "success";
                            promise.SetResult(reply);
                        });
                    });
                });
            }
            catch (Exception ex)
            {
                reply["ret"] = 1;
                reply["msg"] = "error, " + ex.Message;
                promise.SetResult(reply);
            }
        }
        /// <summary>
        /// Batch overload whose extra keep_cookie flag is applied to every id in browserIds alike.
        /// </summary>
        [NativeMethod]
        public void BatchClearBrowserUserData(string[] browserIds, bool onlyLocal,bool keep_cookie, IPromise promise)
        {
            JObject reply = new JObject();
            try
            {
                Task.RunOnForegroundQuene(() =>
                {
                    Task.RunOnBackgroundQuene(() =>
                    {
                        // The directories wiped, and the reply, are the same as in the overload
                        // without keep_cookie, except that keep_cookie keeps the cookie store.
                        bool failed = false;
                        foreach (var browserId in browserIds)
                        {
                            string cacheDataDir = PlatformUtils.WebEnvironmentCacheDataDir(browserId);
                            string sessionDataDir = PlatformUtils.WebEnvironmentSessionDataDir(browserId);
                            string userDataDir = PlatformUtils.WebEnvironmentUserDataDir(browserId);
                            try
                            {
                                if (Directory.Exists(cacheDataDir))
                                {
                                    Directory.Delete(cacheDataDir, true);
                                }
                            }
                            catch { failed = true; }
                            try
                            {
                                if (Directory.Exists(sessionDataDir))
                                {
                                    Directory.Delete(sessionDataDir, true);
                                }
                            }
                            catch { failed = true; }
                            try
                            {
                                if (Directory.Exists(userDataDir))
                                {
                                    // The user-data folder goes through DeleteUserDataDir instead
                                    // of a plain delete, so the cookie file is copied out and
                                    // written back when keep_cookie is set.
                                    DeleteUserDataDir(userDataDir, keep_cookie);
                                }
                            }
                            catch { failed = true; }
                        }
                        Task.RunOnForegroundQuene(() =>
                        {
                            reply["ret"] = failed ? 1 : 0;
                            reply["msg"] = failed ? "error, browser data could not be cleared" : "success";
                            promise.SetResult(reply);
                        });
                    });
                });
            }
            catch (Exception ex)
            {
                reply["ret"] = 1;
                reply["msg"] = "error, " + ex.Message;
                promise.SetResult(reply);
            }
        }
        /// <summary>
        /// Batch overload with both keep flags; both are applied to every id in browserIds.
        /// </summary>
        [NativeMethod]
        public void BatchClearBrowserUserData(string[] browserIds, bool onlyLocal, bool keep_cookie, bool keep_sid, IPromise promise)
        {
            JObject reply = new JObject();
            try
            {
                Task.RunOnForegroundQuene(() =>
                {
                    Task.RunOnBackgroundQuene(() =>
                    {
                        // The directories wiped, and the reply, are the same as in the overload
                        // without keep_cookie and keep_sid, except that keep_cookie keeps the cookie
                        // store and keep_sid keeps the session folder.
                        bool failed = false;
                        foreach (var browserId in browserIds)
                        {
                            string cacheDataDir = PlatformUtils.WebEnvironmentCacheDataDir(browserId);
                            string sessionDataDir = PlatformUtils.WebEnvironmentSessionDataDir(browserId);
                            string userDataDir = PlatformUtils.WebEnvironmentUserDataDir(browserId);
                            try
                            {
                                if (Directory.Exists(cacheDataDir))
                                {
                                    Directory.Delete(cacheDataDir, true);
                                }
                            }
                            catch { failed = true; }
                            try
                            {
                                // With keep_sid set, the session folder is left in place without
                                // being checked, so it can never set failed.
                                if (!keep_sid && Directory.Exists(sessionDataDir))
                                {
                                    Directory.Delete(sessionDataDir, true);
                                }
                            }
                            catch { failed = true; }
                            try
                            {
                                if (Directory.Exists(userDataDir))
                                {
                                    DeleteUserDataDir(userDataDir, keep_cookie);
                                }
                            }
                            catch { failed = true; }
                        }
                        Task.RunOnForegroundQuene(() =>
                        {
                            reply["ret"] = failed ? 1 : 0;
                            reply["msg"] = failed ? "error, browser data could not be cleared" : "success";
                            promise.SetResult(reply);
                        });
                    });
                });
            }
            catch (Exception ex)
            {
                reply["ret"] = 1;
                reply["msg"] = "error, " + ex.Message;
                promise.SetResult(reply);
            }
        }
        /// <summary>
        /// Clears the cache of the default request context. The call is synchronous, on the
        /// caller's thread, with no queueing and no reply.
        /// </summary>
        [NativeMethod]
        public void ClearCache()  
        {
            Superview.Context.RequestContext.GetDefaultRequestContext().ClearCache(true);
        }
        /// <summary>
        /// Returns a fixed list of twelve shortcut entries, each with a name and an icon key. Nine
        /// of them are shopping sites with a root URL, and no network or disk access is involved.
        /// </summary>
        [NativeMethod]
        public void GetWebsitesList(IPromise promise)
        {
            JObject json = new JObject();
            JArray array = new JArray();
            JObject item1 = new JObject();
            item1["name"] = "Amazon";
            item1["icon"] = "amazon";
            item1["url"] = $"https://www.amazon.com/";
            array.Add(item1);
            JObject item2 = new JObject();
            item2["name"] = "eBay";
            item2["icon"] = "ebay";
            item2["url"] = $"https://www.ebay.com/";
            array.Add(item2);
            JObject item3 = new JObject();
            item3["name"] = "AliExpress";
            item3["icon"] = "aliexpress";
            item3["url"] = $"https://www.aliexpress.com/";
            array.Add(item3);
            JObject item4 = new JObject();
            item4["name"] = "Walmart";
            item4["icon"] = "walmart";
            item4["url"] = $"https://www.walmart.com/";
            array.Add(item4);
            JObject item5 = new JObject();
            item5["name"] = "Wish";
            item5["icon"] = "wish";
            item5["url"] = $"https://www.wish.com/";
            array.Add(item5);
            JObject item6 = new JObject();
            item6["name"] = "Etsy";
            item6["icon"] = "etsy";
            item6["url"] = $"https://www.etsy.com/";
            array.Add(item6);
            JObject item7 = new JObject();
            item7["name"] = "DHgate";
            item7["icon"] = "dhgate";
            item7["url"] = $"https://www.dhgate.com/";
            array.Add(item7);
            JObject item8 = new JObject();
            item8["name"] = "Joom";
            item8["icon"] = "joom";
            item8["url"] = $"https://www.joom.com/";
            array.Add(item8);
            JObject item9 = new JObject();
            item9["name"] = "Shopee";
            item9["icon"] = "shopee";
            item9["url"] = $"https://www.shopee.com/";
            array.Add(item9);
            // The last three entries carry no "url" property, so consumers must handle entries
            // where url is absent.
            JObject item10 = new JObject();
            item10["name"] = "Http Request";
            item10["icon"] = "http_request";
            array.Add(item10);
            JObject item11 = new JObject();
            item11["name"] = "Chrome Settings";
            item11["icon"] = "set";
            array.Add(item11);
            JObject item12 = new JObject();
            item12["name"] = "Extensions";
            item12["icon"] = "fplugin";
            array.Add(item12);
            // ret is 1 here, so this method signals success with 1, the opposite of the clear
            // methods.
            json["ret"] = 1;
            json["list"] = array;
            promise.SetResult(json);
        }
        /// <summary>
        /// Sends one saved credential to the server, tagged with source "manual", and always
        /// resolves the promise with ret 1, whether the request succeeds or throws.
        /// </summary>
        [NativeMethod]
        public void OnSavePassword(string browserId, string url, string username, string password, IPromise promise)
        {
            JObject json = new JObject();
            string websiteUrl = url;
            Uri uri = new Uri(websiteUrl);
            var fullurl = uri.Scheme + "://" + uri.Authority;
            websiteUrl = fullurl;
            Dictionary<string, string> kv = new Dictionary<string, string>();
            kv["websiteUrl"] = websiteUrl;
            kv["browserId"] = browserId;
            kv["username"] = username;
            kv["password"] = password;
            kv["source"] = "manual";
            // The request runs on the background queue; the promise is settled on the foreground
            // queue in both the success and the exception branches.
            Task.RunOnBackgroundQuene(() =>
            {
                try
                {
                    var result = LManageRequests.BrowserPasswordList(kv);
                    log.Info("SubmitBrowserPasswords done");
                    Task.RunOnForegroundQuene(() =>
                    {
                        json["ret"] = 1;
                        promise.SetResult(json);
                    });
                }
                catch(Exception ex)
                {
                    log.Info("SubmitBrowserPasswords exception = " + ex.ToString());
                    Task.RunOnForegroundQuene(() =>
                    {
                        json["ret"] = 1;
                        promise.SetResult(json);
                    });
                }
            });
        }
        /// <summary>
        /// Static, so every module instance shares the same map of profile id to last reported
        /// state. Entries are created on first report and are never removed in the shown code.
        /// </summary>
        private static readonly Dictionary<string, BrowserState> sBrowserStateMap = new Dictionary<string, BrowserState>();
        /// <summary>
        /// Mutable per-profile record filled by the observer callbacks. Its public fields are what
        /// JObject.FromObject turns into each entry of GetGarlaTraStatusList.
        /// </summary>
        class BrowserState
        {
            public string browserId;
            public int duplicate = 0;
            /// <summary>
            /// Starts at -1 until a callback writes it: OnOpenSucceedBrowser writes 3, and the
            /// other callbacks store the state or mode value they receive.
            /// </summary>
            public int status = -1;
            public int progress = 0;
            public string msg;
            public string netstatus;
            public int coreType;
        }
        /// <summary>
        /// Static map from profile id to the last error object stored by SetStoreDetialError; a
        /// later call for the same id replaces the earlier one.
        /// </summary>
        private static Dictionary<string,JObject> storeDetialError = new Dictionary<string, JObject>();
        /// <summary>
        /// Stores ret, msg and data as string values under the profile id and logs the whole map.
        /// An exception is only logged, so the caller never sees it.
        /// </summary>
        public void SetStoreDetialError(string browserid, string ret,string msg,string data)
        {
            try
            {
                JObject dic = new JObject();
                dic["ret"] = ret;
                dic["msg"] = msg;
                dic["data"] = data;
                storeDetialError[browserid] = dic;
                log.Info($"SetStoreDetialError:「{storeDetialError.Count}」"+storeDetialError.ToJson());
            }
            catch(Exception ex)
            {
                log.Info($"store GetStoreDetailError:{ex.ToString()}");
            }
        }
        /// <summary>
        /// Returns the stored error object for browserid if present. Otherwise it returns an object
        /// whose ret, msg and data are all null, so callers always get the same three keys.
        /// </summary>
        [NativeMethod]
        public void GetStoreDetailError(string browserid, IPromise promise)
        {
            try
            {
                log.Info($"storeDetialError.Count = {storeDetialError.Count}, browserId = {browserid}");
                if (storeDetialError.ContainsKey(browserid))
                {
                    // The promise is resolved with the stored JObject itself, and the keys of
                    // every stored entry are logged afterwards.
                    promise.SetResult(storeDetialError[browserid]);
                    foreach (var key in storeDetialError.Keys)
                    {
                        log.Info($"SetStoreDetialError:key:{key}  value:{storeDetialError[key].ToJson()}");
                    }
                    return;
                }
                JObject kv = new JObject();
                kv["ret"] = null;
                kv["msg"] = null;
                kv["data"] = null;
                promise.SetResult(kv);
            }
            catch (Exception ex)
            {
                log.Info("store GetStoreDetailError exception = " + ex.ToString());
            }
        }
        /// <summary>
        /// Builds a snapshot of every entry in the static state map for the front end. An entry
        /// that fails to serialize is logged and left out rather than failing the whole list.
        /// </summary>
        [NativeMethod]
        public void GetGarlaTraStatusList(IPromise promise)
        {
            JObject json = new JObject();
            JArray array = new JArray();
            foreach (var item in sBrowserStateMap)
            {
                try
                {
                    log.Info("JsonConvert.SerializeObject item = " + JsonConvert.SerializeObject(item));
                    var itemData = item.Value;
                    var itemKey = item.Key;
                    // FromObject already emits coreType as a number. The next line replaces it
                    // with its decimal string, for example 2 becomes "2".
                    var itemDataJson = JObject.FromObject(itemData);
                    itemDataJson["coreType"] = $"{(int)itemData.coreType}";
                    // The map key is added as "browserid" alongside the serialized "browserId"
                    // field. Entries first created by OnRunningBrowser have a null browserId
                    // field, so the key is the reliable id.
                    itemDataJson["browserid"] = itemKey;
                    log.Info("JsonConvert.SerializeObject = " + JsonConvert.SerializeObject(itemDataJson));
                    array.Add(itemDataJson);
                }
                catch(Exception ex)
                {
                    log.Info("JsonConvert.SerializeObject exception = " + ex.ToString());
                }
            }
            json["data"] = array;
            log.Info("json all = " + json.ToJson());
            promise.SetResult(json);
        }
        /// <summary>
        /// Forwards paging, filter, profile id and the nullable refresh flag to the server on the
        /// background queue, and resolves with the response converted to a JObject.
        /// </summary>
        [NativeMethod]
        public void GetStoreList(int page,int limit,string filterKey,string browserId,int? isRefresh, IPromise promise)
        {
            JObject json = new JObject();
            
            Task.RunOnBackgroundQuene(() =>
            {
                try
                {
                    var data = LManageRequests.RequestWebsiteProfileList(page, limit, filterKey, browserId, isRefresh);
                    Task.RunOnForegroundQuene(() =>
                    {
                        log.Info($"GetStoreList browser.local.Data = {data}");
                        promise.SetResult(ZalteVo.Utils.JsonUtils.ToJObject(data));
                    });
                }
                catch (Exception ex)
                {
                    log.Info("store getStoreList exception = " + ex.ToString());
                    Task.RunOnForegroundQuene(() =>
                    {
                        // On any exception the reply is ret 0 with an empty msg, so the front end
                        // cannot tell a failure from an empty success by ret alone.
                        json["ret"] = 0;
                        json["msg"] = "";
                        promise.SetResult(json);
                    });
                }
            });
        }
        /// <summary>
        /// Replies synchronously with ret 1 and the domain name from LDesignGarlatraApis carried in
        /// the msg field.
        /// </summary>
        [NativeMethod]
        public void GetUrlFull(IPromise promise)
        {
            JObject json = new JObject();
            json["ret"] = 1;
            json["msg"] = LDesignGarlatraApis.GetDomainName();
            promise.SetResult(json);
        }
        /// <summary>
        /// Reads the cloud setting on the background queue, then on the foreground queue replies
        /// with the login user name in msg and the setting as a boolean.
        /// </summary>
        [NativeMethod]
        public void GetLastLoginUsernames(IPromise promise)
        {
            JObject json = new JObject();
            Task.RunOnBackgroundQuene(() =>
            {
                var result = SettingsCloud.Instance.UploadLoginUsername;
                // Only the exact string "true" maps to true; "True", null or any other value yield
                // false. The boolean is sent under the key "uploadLoginUsername".
                bool uploadPassword = result == "true";
                Task.RunOnForegroundQuene(() =>
                {
                    json["ret"] = 0;
                    json["msg"] = LApiRequest.TokenManager.LoginUserName();
                    json["data"] = new JObject() {
                        { "uploadLoginUsername",uploadPassword },
                    };
                    promise.SetResult(json);
                });
            });
        }
        /// <summary>
        /// Observer callback for a successful open. It sets status 3 and a fixed message, queued on
        /// the foreground queue so that all map writes happen on that one queue.
        /// </summary>
        public void OnOpenSucceedBrowser(IBrowserDataProvider dataProvider)
        {
            Task.RunOnForegroundQuene(() =>
            {
                var state = GetBrowserState(dataProvider);
                state.browserId = dataProvider.BrowserId;
                state.status = 3;
                state.msg = "open the browser successfully";
                // coreType stores CoreType.GetHashCode() as the int value, and this is the value
                // GetGarlaTraStatusList later reports as a string.
                state.coreType = dataProvider.CoreType.GetHashCode();
            });
        }
        /// <summary>
        /// Records the runner's failure state, message and network state. The parameter named state
        /// is the status code, hence the local named state1.
        /// </summary>
        public void OnOpenFailureBrowser(IBrowserDataProvider dataProvider, int state,string msg,string netstate)
        {
            Task.RunOnForegroundQuene(() =>
            {
                var state1 = GetBrowserState(dataProvider);
                state1.browserId = dataProvider.BrowserId;
                state1.status = state;
                state1.msg = msg;
                state1.netstatus = netstate;
                state1.coreType = dataProvider.CoreType.GetHashCode();
            });
        }
        /// <summary>
        /// The only callback that also pushes to the page: every progress report updates the map
        /// and then sends mode, progress, id and coreType to the script status callback. It does
        /// not set browserId on the record.
        /// </summary>
        public void OnRunningBrowser(IBrowserDataProvider dataProvider, int mode, int progress)
        { 
            Task.RunOnForegroundQuene(() =>
            {
                var state = GetBrowserState(dataProvider);
                state.status = mode;
                state.progress = progress;
                state.coreType = dataProvider.CoreType.GetHashCode();
                log.Info($"OnRunningBrowser progress = {progress}, mode = {mode}");
                JObject json = new JObject();
                json["ret"] = 0;
                json["msg"] = "";
                json["data"] = new JObject()
                {
                    { "mode", mode },
                    { "progress", progress },
                    { "browserId", dataProvider.BrowserId },
                    { "coreType",state.coreType }
                };
                NativeMethodInvoker.NotifyJavascript("Browser.callback_webview_open_status", json.ToJson());
            });
        }
        /// <summary>
        /// Fetches the record for the provider's id, creating and inserting a new one on first use,
        /// so callers never get null. It mutates the static map, and its callers run it on the
        /// foreground queue.
        /// </summary>
        private BrowserState GetBrowserState(IBrowserDataProvider dataProvider)
        {
            BrowserState state = null;
            if (!sBrowserStateMap.TryGetValue(dataProvider.BrowserId, out state))
            {
                state = new BrowserState();
                sBrowserStateMap[dataProvider.BrowserId] = state;
            }
            return state;
        }
        /// <summary>
        /// Records the close state and a fixed message; the entry stays in the map afterwards, so
        /// closed profiles still appear in the status list.
        /// </summary>
        public void OnCloseBrowser(IBrowserDataProvider dataProvider, int state)
        {
            Task.RunOnForegroundQuene(() =>
            {
                var state1 = GetBrowserState(dataProvider);
                state1.browserId = dataProvider.BrowserId;
                state1.status = state;
                state1.msg = "the browser has been closed";
                state1.coreType = dataProvider.CoreType.GetHashCode();
            });
        }
        /// <summary>
        /// These two observer callbacks have empty bodies, so environment-finish and activation
        /// events leave the state map unchanged.
        /// </summary>
        public void OnBrowserEnvironmentFinish(IBrowserDataProvider dataProvider, string arguments, int debuggingPort)
        {
        }
        public void OnActivat(IBrowserDataProvider dataProvider)
        {
        }
    }
}
