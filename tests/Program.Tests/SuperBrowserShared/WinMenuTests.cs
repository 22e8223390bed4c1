using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SuperBrowser.Model.WinMenu;
using SuperBrowserShared;
using Xunit;

namespace Program.Tests.SuperBrowserShared
{
    [Collection("SuperBrowserCommonShared serial")]
    public class WinMenuTests
    {
        private static T Field<T>(object o, string name) =>
            (T)typeof(WinMenu).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        // The tray icon counts notices per key; its Exit item ends the message loop through App.ExitApplication.
        [Fact]
        public void TrayMenu_CountsNoticesAndExitEndsTheLoop()
        {
            var menu = WinMenu.GetInstance();
            string text = null, cleared = null;
            bool entered = false, ended = false, visible = true;
            var loop = new Thread(() =>
            {
                menu.Init();
                var icon = Field<NotifyIcon>(menu, "notifyIcon");
                menu.AddNotice("msg", "new messages", 2, () => entered = true);
                menu.RemoveNotice("msg", 1);
                text = icon.Text;
                Field<ToolStripMenuItem>(menu, "EnterMenuItem").PerformClick();
                cleared = icon.Text;
                var timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) => { timer.Stop(); Field<ToolStripMenuItem>(menu, "ExitMenuItem").PerformClick(); };
                timer.Start();
                Application.Run();
                visible = icon.Visible;
                ended = true;
            });
            loop.SetApartmentState(ApartmentState.STA);
            loop.Start();
            Assert.True(loop.Join(10000));
            Assert.Equal("new messages (1)", text);
            Assert.True(entered);
            Assert.NotEqual(text, cleared);
            Assert.True(ended && App.IsExit && !visible);
        }
    }
}
