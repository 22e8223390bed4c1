using System.Collections.Concurrent;
using System.Threading;
using Newtonsoft.Json.Linq;
using NoticeShared;
using SuperBrowserShared.Native;
using WinSuperBrowserShared;
using WinSuperBrowserShared.Global;
using Xunit;

namespace Program.Tests.SuperBrowserShared
{
    // The popup's hub (NoticeModel) is static: this runs in the notice hub tests' collection.
    [Collection("NoticeHubTests")]
    public class NoticeClientModelTests
    {
        class Window : INoticeObserver
        {
            public readonly BlockingCollection<NoticeInfo> Notices = new BlockingCollection<NoticeInfo>();
            public void NewNotice(NoticeInfo noticeInfo) => Notices.Add(noticeInfo);
        }

        // The popup's hub on the pipes StartApp names, with a window observing it.
        static Window StartPopup()
        {
            NoticeModel.PipeSeverName = "notice_ui";
            NoticeModel.PipeClientName = "notice_main";
            NoticeModel.MainExeProcessId = -1;
            var window = new Window();
            NoticeModel.AddObserver(window);
            NoticeModel.Start();
            Thread.Sleep(500);
            return window;
        }

        // The main program's notice helper (as Entrance sets it) sends a notice to the popup's hub
        // started on the pipe names StartApp gives it; the popup's close reply reaches the helper's
        // callback, whose answer goes back to the popup as a notice.
        [Fact]
        public void MainProgramNotice_ReachesPopup_AndPopupReplyReachesCallback()
        {
            var actions = new BlockingCollection<string>();
            NativeIMP.SetNoticeHelper(NoticeClientModel.GetInstance((action, answer) => { actions.Add(action); answer("done"); }));
            var window = StartPopup();
            try
            {
                NativeIMP.NoticeHelper.Send(new NoticeInfo { Title = "t1", MessageId = "m1" }, 20);
                Assert.True(window.Notices.TryTake(out var got, 10000));
                Assert.Equal("m1", got.MessageId);

                Thread.Sleep(300);
                Client.UI_Send_Close();
                Assert.True(actions.TryTake(out var action, 10000));
                Assert.Equal(Client.CloseAction, action);
                Assert.True(window.Notices.TryTake(out var answer, 10000));
                Assert.Equal("done", answer.Content);
            }
            finally
            {
                NoticeModel.RemoveObserver(window);
                NativeIMP.NoticeHelper.Stop();
            }
        }
    
        // A pushed pop-up notice goes through ClientNotice (as Entrance sets it) to the popup's hub.
        [Fact]
        public void PushedPopNotice_ReachesPopupThroughClientNotice()
        {
            var clientNotice = new ClientNotice();
            var window = StartPopup();
            try
            {
                clientNotice.OnHasNewPopMsg(new JArray("p1"));
                Assert.True(window.Notices.TryTake(out var got, 10000));
                Assert.Equal("p1", got.MessageId);
            }
            finally
            {
                NoticeModel.RemoveObserver(window);
                clientNotice.Stop();
            }
        }
    }
}
