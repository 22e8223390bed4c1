/*
 * Turns a data provider into a launch command and supplies the callbacks that BrowserProgress
 * invokes. CreateBrowserMsg first lets the provider prepare its data and start info. It then picks
 * a debugging port, optionally starts a proxy channel, and assembles the Chromium arguments. The
 * listener factories close over a provider. The started listener records the pid and saves the
 * state through BrowserManageProgressModel. The exited listener stores the exit code and stops the
 * browser's net channel. GetBrowserDataProvider filters the manager's profiles.
 */
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using SuperBrowserCommonShared.Helpers;
using SuperBrowserShared.Model.NetChannel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace SuperBrowserShared.Model
{
    /// <summary>
    /// Builds a browser's command line and the listeners of its process; lists the running providers.
    /// </summary>
    public static class BrowserClassifyUtil
    {
        public static BrowserMsg CreateBrowserMsg(IBrowserDataProvider dataProvider)
        {
            // dataProvider.Profile and its StarBrowseInfo must be non-null; both are dereferenced
            // below without checks.
            BrowserProgress.BrowserProfile profile = dataProvider.Profile;
            StarBrowseInfo info = profile.StarBrowseInfo;
            // 数据驱动准备数据（内置插件）和启动信息（工作台的启动页要其插件已安装）
            var provider = dataProvider as SuperBrowserShared.Browser.IBrowserDataProviderbase;
            // Runs before anything reads info, because PrepareStartInfo receives the same
            // StarBrowseInfo whose paths, URL and proxy fields are used next.
            provider?.InitData(null);
            provider?.PrepareStartInfo(info);
            provider?.InitOtherConfig(null);
            List<string> plugins = provider?.GetBuiltinPluginPaths();
            // A configured debuggPort above zero is kept as it is. Otherwise the port is keyed by
            // id, duplicate and current milliseconds, e.g. "42_0_1700000000000", so repeated
            // launches give distinct keys.
            int port = info.debuggPort > 0 ? info.debuggPort : DebuggingPortManager.CreatePort($"{profile.BrowserId}_{profile.Duplicate}_{TimeHelpers.CurrentTimeMillis()}");
            dataProvider.DebugInfo.DebuggingPort = port;
            string args = $"--user-data-dir=\"{info.UserDataPath}\" --remote-debugging-port={port} --browser-id={profile.BrowserId}";
            if (info.ProxyInfo != null)
            {
                // 代理线路: the profile's channel is started (NetChannelManager keeps it) and the core goes out through its endpoint
                NetModel net = NetChannelManager.Start(NetChannelFactory.Create(info.ProxyInfo.ToObject<ProxyInfo>(), profile.BrowserId, info.isIntermediary, info.proxyTagFiter?.ToObject<List<string>>(), null, info.forceSuperProxy), profile.BrowserId);
                // If the channel failed, reported an error or has no IP, the flag is left out and
                // the core starts without a proxy.
                if (net != null && !net.IsError && !string.IsNullOrEmpty(net.Ip))
                {
                    args += $" --proxy-server={net.Scheme}://{net.Ip}:{net.Port}";
                }
            }
            if (plugins != null && plugins.Count > 0)
            {
                // All extension folders go into one quoted, comma-separated --load-extension
                // value.
                args += " --load-extension=\"" + string.Join(",", plugins) + "\"";
            }

            if (!string.IsNullOrEmpty(info.LaunchUrl))
            {
                // The URL comes last and is quoted, as the page to open at startup.
                args += " \"" + info.LaunchUrl + "\"";
            }

            return new BrowserMsg { ExePath = info.AppExePath, Arguments = args, DebuggingPort = port };
        }

        // 进程退出
        public static Action<BrowserProgress, int> CreateExitedListener(object dataProvider)
        {
            // The cast throws InvalidCastException right away if the object is not an
            // IBrowserDataProvider.
            IBrowserDataProvider provider = (IBrowserDataProvider)dataProvider;
            return (progress, code) =>
            {
                // Receives -1 when WaitExit could not obtain the exit code.
                provider.Profile.CloseExitState = code;
                // Stops the proxy channel that CreateBrowserMsg started under the same browser id.
                NetChannelManager.Stop(provider.BrowserId);
                (provider as SuperBrowserShared.Browser.IBrowserDataProviderbase)?.OnBrowserDispose(code);
                LogHelpers.Info().Message($"browser {provider.BrowserId} exited {code}").Print();
            };
        }

        // 进程输出
        public static Action<string> CreateOutputListener(object dataProvider)
        {
            IBrowserDataProvider provider = (IBrowserDataProvider)dataProvider;
            return line => LogHelpers.Info().Source(provider.BrowserId).Message(line).Print();
        }

        // 进程已启动：记录进程，保存状态，告知观察者
        public static Action<BrowserProgress> CreateStartedListener(object dataProvider)
        {
            IBrowserDataProvider provider = (IBrowserDataProvider)dataProvider;
            return progress =>
            {
                BrowserProgress.BrowserProfile profile = provider.Profile;
                // Storing the wrapper lets closeBrowser kill this process later.
                profile.Process = progress;
                profile.SetProcessIdAndHandle(progress.Process.Id, progress.Process.Handle);
                profile.StartTime = TimeHelpers.CurrentTimeMillis();
                profile.Status = (short)BrowserProgress.BrowserStatus.Running;
                // State 1 is saved under key "<id>_<duplicate>" and overwrites any earlier entry
                // for that instance.
                BrowserManageProgressModel.SaveState(profile, 1);
                (provider as SuperBrowserShared.Browser.IBrowserDataProviderbase)?.OnBrowserStartSuccess();
            };
        }

        public static IBrowserDataProvider[] GetBrowserDataProvider(string browserId, bool onlyRunning, bool withWorkbench = true)
        {
            List<IBrowserDataProvider> list = new List<IBrowserDataProvider>();
            BrowserManagerModel.EachProgressProfile(profile =>
            {
                // A null browserId matches every profile. onlyRunning keeps only profiles whose
                // pid the started listener has set. withWorkbench false drops the workbench. When
                // nothing matches, the result is an empty array.
                if ((browserId == null || profile.BrowserId == browserId) && (!onlyRunning || profile.Pid > 0) && (withWorkbench || profile.BrowserId != SuperBrowserShared.Browser.WorkbenchDataProvider.GetWorkbenchId()))
                {
                    list.Add(profile.DataProvider);
                }
            });
            return list.ToArray();
        }

        // 观察者所在的浏览器（工作台）
        public static IBrowserDataProvider analyticalBrowser(Type observerType)
        {
            // Always looks up the workbench, whatever observerType is.
            return BrowserManagerModel.FindBrowserDataProvider(SuperBrowserShared.Browser.WorkbenchDataProvider.GetWorkbenchId());
        }

        public static TextEnum GetLangeageEnumByBroer(int browserId)
        {
            // Always returns SB_ToolTip, whatever the id.
            return TextEnum.SB_ToolTip;
        }
    }
}
