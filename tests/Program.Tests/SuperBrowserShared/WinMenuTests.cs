using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SuperBrowser.Model.WinMenu;
using SuperBrowserShared;
using Xunit;

namespace Program.Tests.SuperBrowserShared
{
    public class WinMenuTests
    {
        // Runs in its own AppDomain: Mono posts Application.Exit's quit to the thread that made its first
        // window, which in this process may be another test's (ended) channel thread.
        public class Runner : MarshalByRefObject
        {
            /// <summary>
            /// Reads a private instance field of WinMenu by name.
            /// </summary>
            private static T Field<T>(object o, string name) =>
                (T)typeof(WinMenu).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

            public string[] Run()
            {
                var menu = WinMenu.GetInstance();
                string text = null, cleared = null;
                bool entered = false, ended = false, visible = true;
                var loop = new Thread(() =>
                {
                    // Init runs on the loop thread so that the tray icon and its menu belong to
                    // that thread.
                    menu.Init();
                    var icon = Field<NotifyIcon>(menu, "notifyIcon");
                    menu.AddNotice("msg", "new messages", 2, () => entered = true);
                    // Two notices under "msg" less one leaves a count of 1, giving "new messages
                    // (1)".
                    menu.RemoveNotice("msg", 1);
                    text = icon.Text;
                    // Enter runs the notice's callback and changes the tray text.
                    Field<ToolStripMenuItem>(menu, "EnterMenuItem").PerformClick();
                    cleared = icon.Text;
                    // Exit is clicked from inside the running loop, 100 ms after it starts.
                    // Clicked earlier, there would be no loop yet for it to end.
                    var timer = new System.Windows.Forms.Timer { Interval = 100 };
                    timer.Tick += (s, e) => { timer.Stop(); Field<ToolStripMenuItem>(menu, "ExitMenuItem").PerformClick(); };
                    timer.Start();
                    Application.Run();
                    visible = icon.Visible;
                    ended = true;
                });
                // WinForms needs a single-threaded apartment.
                loop.SetApartmentState(ApartmentState.STA);
                loop.Start();
                // At most 10 s. If the loop is still running, "ended" stays false and the last
                // check fails.
                loop.Join(10000);
                // Only strings cross back to the test's domain.
                return new[] { text, cleared, entered.ToString(), (ended && App.IsExit && !visible).ToString() };
            }
        }

        // The tray icon counts notices per key; its Exit item ends the message loop through App.ExitApplication.
        [Fact]
        public void TrayMenu_CountsNoticesAndExitEndsTheLoop()
        {
            var domain = AppDomain.CreateDomain("WinMenuTests", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                var got = ((Runner)domain.CreateInstanceAndUnwrap(typeof(Runner).Assembly.FullName, typeof(Runner).FullName)).Run();
                Assert.Equal("new messages (1)", got[0]);
                Assert.NotEqual(got[0], got[1]);
                Assert.Equal(new[] { "True", "True" }, new[] { got[2], got[3] });
            }
            finally
            {
                // Unloading the domain drops its WinMenu instance and App state along with it.
                AppDomain.Unload(domain);
            }
        }
    }
}
