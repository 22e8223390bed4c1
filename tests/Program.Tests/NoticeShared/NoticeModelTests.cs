using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using Newtonsoft.Json;
using NoticeShared;
using NoticeShared.NamedPipe;
using Xunit;

namespace Program.Tests.NoticeShared
{
    public class NoticeModelTests
    {
        class Observer : INoticeObserver
        {
            public readonly BlockingCollection<NoticeInfo> Got = new BlockingCollection<NoticeInfo>();
            public void NewNotice(NoticeInfo noticeInfo) => Got.Add(noticeInfo);
        }

        /// <summary>
        /// The pipe names are static, so fresh names keep a server left by an earlier run or test
        /// from answering.
        /// </summary>
        static void UseNewPipeNames()
        {
            var id = Guid.NewGuid().ToString("N");
            NoticeModel.PipeSeverName = "notice_srv_" + id;
            NoticeModel.PipeClientName = "notice_cli_" + id;
        }

        // Start() listens from a worker task, so the first send waits until the pipe is there.
        static bool SendOnceListening(NamedPipeClient client, string message)
        {
            // Up to 50 tries 200 ms apart, about 10 s, for the worker task to create the pipe.
            for (var i = 0; i < 50; i++)
            {
                if (client.SendMessage(message)) return true;
                System.Threading.Thread.Sleep(200);
            }
            return false;
        }

        [Fact]
        public void Start_HandsEncryptedNoticesToObservers_AndSendRepliesOnClientPipe()
        {
            UseNewPipeNames();
            // -1 is the value the other test restores; a real process id makes Start stop once
            // that process exits.
            NoticeModel.MainExeProcessId = -1;
            var observer = new Observer();
            var replies = new BlockingCollection<string>();
            // Send writes to PipeClientName, so the test listens there; empty messages are
            // skipped.
            var replyServer = new NamedPipeServer(NoticeModel.PipeClientName, s => { if (!string.IsNullOrEmpty(s)) replies.Add(s); });
            replyServer.AsyncStartPipeServer();
            NoticeModel.AddObserver(observer);
            try
            {
                NoticeModel.Start();
                using (var client = new NamedPipeClient(NoticeModel.PipeSeverName))
                {
                    // The non-ASCII title checks that the text arrives unchanged after the round
                    // trip.
                    var first = new NoticeInfo { Title = "更新", MessageId = "m1", Action = "open", PrimaryCallback = "cb1", NoticeType = MessageType.Todo, NoticeIcon = NoticeIcon.Warning };
                    Assert.True(SendOnceListening(client, JsonConvert.SerializeObject(first)));
                    // The server is already listening after the first send, so no retry is needed.
                    Assert.True(client.SendMessage(JsonConvert.SerializeObject(new NoticeInfo { Title = "second", MessageId = "m2" })));
                }

                Assert.True(observer.Got.TryTake(out var got1, 10000));
                Assert.True(observer.Got.TryTake(out var got2, 10000));
                Assert.Equal(new[] { "m1", "m2" }, new[] { got1.MessageId, got2.MessageId });
                Assert.Equal("更新", got1.Title);
                Assert.Equal(NoticeIcon.Warning, got1.NoticeIcon);

                // The callback built from the first notice must carry back its Action,
                // PrimaryCallback, MessageId, Title and NoticeType.
                NoticeModel.Send(got1.GetPrimaryCallback());
                Assert.True(replies.TryTake(out var reply, 10000));
                var msg = JsonConvert.DeserializeObject<MessageDataModel>(reply);
                Assert.Equal(("open", "cb1", "m1", "更新", MessageType.Todo), (msg.Action, msg.Callback, msg.MessageId, msg.Title, msg.MessageType));
            }
            finally
            {
                // The observers are static; without this, the notices of later tests would reach
                // this observer.
                NoticeModel.RemoveObserver(observer);
                replyServer.StopPipeServer();
            }
        }

        [Fact]
        public void Start_StopsListeningWhenMainProgramExits()
        {
            UseNewPipeNames();
            // The sleep process stands in for the main program. It needs a "sleep" executable on
            // PATH.
            var main = Process.Start(new ProcessStartInfo("sleep", "60") { UseShellExecute = false });
            try
            {
                NoticeModel.MainExeProcessId = main.Id;
                NoticeModel.Start();
                using (var client = new NamedPipeClient(NoticeModel.PipeSeverName))
                {
                    Assert.True(SendOnceListening(client, "{}"));
                }

                main.Kill();
                main.WaitForExit();
                var stopped = false;
                // Polls for up to 20 × 250 ms = 5 s. A failed send means nothing listens on the
                // server name anymore.
                for (var i = 0; i < 20 && !stopped; i++)
                {
                    System.Threading.Thread.Sleep(250);
                    using (var client = new NamedPipeClient(NoticeModel.PipeSeverName))
                    {
                        stopped = !client.SendMessage("{}");
                    }
                }
                Assert.True(stopped);
            }
            finally
            {
                // Restored so that later Start calls do not watch a process that has already
                // exited.
                NoticeModel.MainExeProcessId = -1;
                if (!main.HasExited) main.Kill();
            }
        }
    }
}
