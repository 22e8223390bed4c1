using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Windows.Forms;
using SuperBrowser.IPC;
using SuperBrowserCommonShared.IPC;
using SuperBrowserCommonShared.Native;
using WinSuperBrowserShared.Forms;
using Xunit;

namespace Program.Tests.SuperBrowserShared
{
    [Collection("SuperBrowserCommonShared serial")]
    public class LockListenerTests
    {
        class Observer : ICoreIPCChanneObserver
        {
            public readonly BlockingCollection<string> Got = new BlockingCollection<string>();
            public void OnIPCMsg(string tag, DataStream dataStream) => Got.Add(dataStream.Data);
        }

        // Mono sends no session change, so the test hands the listener Windows' lock message; the
        // program's own channel (as Entrance registers it) hears "SessionLock".
        [Fact]
        public void SessionLock_ReachesTheProgramsChannel()
        {
            CommonNativeIMP.Init(new WinPipeIPCChanne(), null, null, null, null, null, null, null);
            CoreIPCChanne.Start();
            var form = LockLisenForm.GetInstance();
            try
            {
                var observer = new Observer();
                CoreIPCChanne.AddObserver("__" + CoreIPCChanne.GetChannelId() + "__", "lock", observer);
                var msg = Message.Create(form.Handle, IPCConstant.WM_WTSSESSION_CHANGE, (IntPtr)IPCConstant.WTS_SESSION_LOCK, IntPtr.Zero);
                typeof(Form).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { msg });
                Assert.True(observer.Got.TryTake(out var got, 10000));
                Assert.StartsWith("{\"Action\":\"SessionLock\"", got);
            }
            finally
            {
                form.Close();
                CoreIPCChanne.Stop();
            }
        }
    }
}
