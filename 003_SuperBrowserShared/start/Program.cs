using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using SuperBrowserShared;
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
            NativeIMP.Init(new SuperBrowser.Helper.AutoUpdaterHelper(), null, null, NativeIMP.CreateOpenLoadingWindow(), null, null, null);
            SuperBrowserCommonShared.Native.CommonNativeIMP.Init(null, null, null, null, new WinSuperBrowserShared.RDP.RDPControllerFactory(), null, null, null);
            NativeIMP.SetNoticeHelper(NoticeClientModel.GetInstance());
            NativeIMP.SetMelroNex(new WinSuperBrowserShared.Model.MelronexModel());
            NativeIMP.NoticeHelper.StartApp(Path.Combine(BaseConfig.AppPath, NoticeClientModel.noticeAppFileName), null, 0);
            BaseConfig.RestartApp = () => Process.Start(Application.ExecutablePath);
            var app = new App(isRunWebDriver => BaseConfig.Log.Write("Entrance: created, runwebdriver=" + isRunWebDriver),
                () => BaseConfig.Log.Write("Entrance: exit"));
            app.OnStartup(args);
            Application.Run();
            app.OnExit();
        }
    }
}
