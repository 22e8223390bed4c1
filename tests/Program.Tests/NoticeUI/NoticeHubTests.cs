using System;
using System.Collections.Concurrent;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NoticeShared;
using NoticeShared.NamedPipe;
using NoticeUI;
using UIShared;
using Xunit;

namespace Program.Tests.NoticeUI
{
    // NoticeModel's pipe names and observers are static: run alone, not beside the NoticeShared tests.
    [CollectionDefinition(nameof(NoticeHubTests), DisableParallelization = true)]
    public class NoticeHubCollection { }

    [Collection(nameof(NoticeHubTests))]
    public class NoticeHubTests
    {
        class Observer : INoticeObserver, ICallbackObserver
        {
            public readonly BlockingCollection<NoticeInfo> Notices = new BlockingCollection<NoticeInfo>();
            public readonly BlockingCollection<string> Callbacks = new BlockingCollection<string>();
            public void NewNotice(NoticeInfo noticeInfo) => Notices.Add(noticeInfo);
            public void OnCallback(string callback) => Callbacks.Add(callback);
        }

        // Each reply is one connection: its message, then the empty read of its end.
        static MessageDataModel NextReply(BlockingCollection<string> replies)
        {
            Assert.True(replies.TryTake(out var reply, 10000));
            Assert.True(replies.TryTake(out var closed, 10000));
            Assert.Equal("", closed);
            return JsonConvert.DeserializeObject<MessageDataModel>(reply);
        }

        // The popup's start (App.OnStartup): pipe names from its arguments, the window as observer,
        // the hub started; the host (003 NoticeClientModel.Send) writes NoticeInfo JSON through
        // NoticeShared's client, and the popup's replies come out on the client pipe.
        [Fact]
        public void Popup_GetsHostNotice_AndRepliesOnClientPipe()
        {
            var id = Guid.NewGuid().ToString("N");
            NoticeModel.PipeSeverName = "ui_srv_" + id;
            NoticeModel.PipeClientName = "ui_cli_" + id;
            NoticeModel.MainExeProcessId = -1;
            var replies = new BlockingCollection<string>();
            var host = new NamedPipeServer(NoticeModel.PipeClientName, s => replies.Add(s ?? ""));
            host.AsyncStartPipeServer();
            var window = new Observer();
            NoticeModel.AddObserver(window);
            try
            {
                NoticeModel.Start();
                var sent = new NoticeInfo
                {
                    Title = "工作通知", Body = "body", Source = "crm", MessageId = "m1",
                    Content = JObject.Parse("{\"UsName\":\"Alice\",\"Line1\":\"a\"}"),
                    Callback = new NoticeCallback { Label = "Open", Value = "cb-open" },
                    NoticeUIPosision = NoticeInfo.NoticeUIStartPosition.LeftTop,
                };
                using (var client = new NamedPipeClient(NoticeModel.PipeSeverName))
                {
                    var ok = false;
                    for (var i = 0; i < 50 && !(ok = client.SendMessage(JsonConvert.SerializeObject(sent))); i++)
                        System.Threading.Thread.Sleep(200);
                    Assert.True(ok);
                }

                Assert.True(window.Notices.TryTake(out var got, 10000));
                Assert.True(got.NoticeInfoEquals(sent));
                Assert.False(got.Type.HasValue); // the popup's view model makes it Information
                Assert.Equal(NoticeInfo.NoticeUIStartPosition.LeftTop, got.NoticeUIPosision);
                Assert.Equal(("Open", "cb-open"), (got.Callback.Label, got.Callback.Value));
                // The cards read Content back through a JSON round trip.
                Assert.Equal("Alice", JObject.Parse(JsonConvert.SerializeObject(got.Content))["UsName"].ToString());

                Client.UI_Send_Close();
                Assert.Equal(Client.CloseAction, NextReply(replies).Action);
                Client.UI_Send_Next();
                Assert.Equal(Client.NextAction, NextReply(replies).Action);

                // The multi-notice window's buttons: the callback goes to the host, then back to the window.
                NoticeService.Instance.Execute("cb-primary", window);
                Assert.Equal("cb-primary", NextReply(replies).Callback);
                Assert.True(window.Callbacks.TryTake(out var called, 1000));
                Assert.Equal("cb-primary", called);
            }
            finally
            {
                NoticeModel.RemoveObserver(window);
                host.StopPipeServer();
            }
        }
    }
}
