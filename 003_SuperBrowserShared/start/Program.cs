using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using SuperBrowserCommonShared.IPC;
using SuperBrowserShared;
using SuperBrowserShared.IPC;
using SuperBrowserShared.Model;
using SuperBrowserShared.Model.Push;
using SuperBrowserShared.Model.Push.Data;
using SuperBrowserShared.Native;
using WinSuperBrowserShared;

namespace Entrance
{
    /// <summary>
    /// 核内主入口: starts SuperBrowserShared.App and runs the message loop until App.ExitApplication.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            // The helpers' classes join here as their parts come into the build; until then they stay null.
            var winMenu = SuperBrowser.Model.WinMenu.WinMenu.GetInstance();
            NativeIMP.Init(new SuperBrowser.Helper.AutoUpdaterHelper(), null, new SuperBrowser.Helper.SensorsAnalysisHelper(), NativeIMP.CreateOpenLoadingWindow(), new SuperBrowser.Model.Tools(), (IBrowserNotify)winMenu, new WinSuperBrowserShared.NamedPipe.NamePipeHelper());
            // The IPC channel: the named-pipe one by default (IpcTypeEnum), else the in-process CPData one.
            var channe = SuperBrowser.IPC.WinPipeIPCChanne.IsIpcDefaultPipe(args)
                ? (INativeCoreIPCChanne)new SuperBrowser.IPC.WinPipeIPCChanne { IpcType = IpcTypeEnum.NamedPipe }
                : new SuperBrowser.IPC.WinCoreIPCChanne { IpcType = IpcTypeEnum.CPData };
            SuperBrowserCommonShared.Native.CommonNativeIMP.Init(channe, new SuperBrowser.Helper.SysInfoHelper(), null, null, new WinSuperBrowserShared.RDP.RDPControllerFactory(), null, new WinSuperBrowserShared.NativeSQLLite(), null);
            CoreIPCChanne.Start();
            // The notice helper: ClientNotice sets NoticeClientModel with its callback for the popup's replies.
            var clientNotice = new WinSuperBrowserShared.Global.ClientNotice();
            // The session lock listener: a lock or unlock goes to the IPC channel above.
            WinSuperBrowserShared.Forms.LockLisenForm.GetInstance();
            // The VirtualFile engine's host (MelroNex.exe beside this exe), started per user by MelronexModel.
            NativeIMP.SetMelroNex(new WinSuperBrowserShared.Model.MelronexModel());
            NativeIMP.NoticeHelper.StartApp(Path.Combine(BaseConfig.AppPath, NoticeClientModel.noticeAppFileName), null, 0);
            BaseConfig.RestartApp = () => Process.Start(Application.ExecutablePath);
            var app = new App(isRunWebDriver =>
                {
                    // The task scheduler (TaskHelpers.Run) that the WebSocket channels' sender and loaders run on.
                    SuperBrowserCommonShared.Helpers.TaskHelpers.Init(isRunWebDriver);
                    // The AES caches that the plugin channel's messages are encrypted with.
                    SuperBrowserCommonShared.Helpers.SecurityHelper.Init();
                    // /runwebdriver PORT [http]: the web-driver command server on 127.0.0.1:PORT.
                    if (isRunWebDriver && SuperBrowserShared.Global.WebDriverRuntime.Check(args))
                        SuperBrowserShared.Global.WebDriverRuntime.Run();
                    BaseConfig.Log.Write("Entrance: created, runwebdriver=" + isRunWebDriver);
                },
                () => BaseConfig.Log.Write("Entrance: exit"));
            app.OnStartup(args);
            SuperBrowserShared.Config.ServerApiConfig.Init();
            // The browser manager: rotates the window logs and crash dumps, closes browsers left opening; its poll runs from here.
            BrowserManagerModel.Init();
            // The store board (a WPF window, made on this thread) is told of running browsers; Mono has no WPF.
            if (Type.GetType("Mono.Runtime") == null)
                AddStoreBoard();
            // The built-in plugin list, fetched from the plugin update address; launches install from it.
            System.Threading.Tasks.Task.Run(() => SuperBrowserShared.Model.Plugin.PluginConfig.Init());
            // The JS-callable modules, registered with the browser host (a stand-in: stubs/CefHost).
            new CefHost.ModuleHost().RegisterAll(typeof(SuperBrowserShared.Modules.BaseNativeModule).Assembly);
            // The local WebSocket channels: browser plugins, and the remote peer / Open API.
            PluginWSChannel.Start();
            OpenApiWSChannel.Init();
            BaseConfig.Log.Write($"Entrance: plugin ws port {PluginWSChannel.GetPort()}, remote ws port {PluginWSChannel.GetRemotPort()}");
            // The tray icon with its Enter/Exit menu; Exit ends the message loop through App.ExitApplication.
            winMenu.Init();
            NativeIMP.SensorsAnalysisHelper.OnEnterApp();
            // Login and push: a login starts the push client (PushModel) and the reminders (TodoNotice); notices and
            // reminders go to the notice helper; a logout clears the tray's notices (WinMenu), the statistics take the
            // login's account and flush at logout. The saved login (Config/login.cfg) is sent again (auto-login).
            UserModel.AddUserObserver(PushModel.GetInstance());
            UserModel.AddUserObserver(new TodoNotice());
            UserModel.AddUserObserver(new SuperBrowserShared.Model.Favorite.WorkbenchFavoriteModel());
            UserModel.AddUserObserver(clientNotice);
            UserModel.AddUserObserver((IUserObserver)winMenu);
            UserModel.AddUserObserver(new SuperBrowser.Model.SensorsAnalysisModel());
            PushModel.GetInstance().AddPushLisen(PushModel.PUSH_NOTICE, new NomalNotice());
            SuperBrowserShared.UI.MainWindow.ForcePopupWindow = new SuperBrowserShared.UI.ForcePopupWindow();
            UserModel.LoginWithLoginInfo();
            Application.Run();
            NativeIMP.SensorsAnalysisHelper.OnExitApp();
            app.OnExit();
            PluginWSChannel.Stop();
            CoreIPCChanne.Stop();
        }

        private static void AddStoreBoard()
        {
            BrowserManagerModel.AddBrowserObserver(SuperBrowser.Model.ImageList.StoreBoard.GetInstance());
            UserModel.AddUserObserver(SuperBrowser.Model.ImageList.StoreBoard.GetInstance());
        }
    }
}
