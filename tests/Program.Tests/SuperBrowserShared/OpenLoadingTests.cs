using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using NoticeShared;
using SuperBrowserShared.Native;
using WinSuperBrowserShared;
using Xunit;

namespace Program.Tests.SuperBrowserShared
{
    /// <summary>
    /// LoadingUI can't run under Mono (WPF): the tests play its part, a NoticeShared server on
    /// --pipe_server_name and a heartbeat client on --pipe_client_name. LoadingUI.exe isn't beside
    /// the test assembly, so the launcher logs it missing and still sends.
    /// </summary>
    public class OpenLoadingTests
    {
        private static NamedPipeClientStream Heartbeat(OpenLoading loading)
        {
            var stream = new NamedPipeClientStream($"{Process.GetCurrentProcess().SessionId}_{loading.ReplyPipeName}");
            stream.Connect(10000);
            return stream;
        }

        [Fact]
        public void Popup_GetsMessageProgressAndClose_ThenItsReplyPipeIsGone()
        {
            var loading = (OpenLoading)NativeIMP.CreateOpenLoadingWindow("core", 1, 10);
            Assert.Same(loading, NativeIMP.OpenLoading);
            loading.ShowMessage("t", "m");
            loading.ShowProcess("t", 40);
            var got = new BlockingCollection<string>();
            var popup = new global::NoticeShared.NamedPipeServer(loading.LoadingPipeName, got.Add);
            popup.AsyncStartPipeServer();
            try
            {
                using (var heartbeat = Heartbeat(loading))
                {
                    loading.Close();
                    foreach (var expected in new[] { "{\"type\":1,\"title\":\"t\",\"message\":\"m\"}", "{\"type\":2,\"title\":\"t\",\"process\":40}", "{\"type\":0}", "" })
                    {
                        Assert.True(got.TryTake(out var json, 10000));
                        Assert.Equal(expected, json);
                    }
                    // The launcher no longer serves the reply pipe once closed, so LoadingUI's parent pipe is gone.
                    using (var again = new NamedPipeClientStream($"{Process.GetCurrentProcess().SessionId}_{loading.ReplyPipeName}"))
                        Assert.ThrowsAny<Exception>(() => again.Connect(500));
                }
            }
            finally
            {
                popup.StopPipeServer();
            }
        }

        [Fact]
        public void PopupThatEnded_IsStartedAnewByTheNextShow()
        {
            var loading = new OpenLoading("core", 2, 10);
            loading.ShowMessage("t", "m");
            var first = loading.LoadingPipeName;
            Heartbeat(loading).Dispose();
            string next = first;
            for (var i = 0; i < 50 && next == first; i++, Thread.Sleep(100))
            {
                loading.ShowProcess("t", 50);
                next = loading.LoadingPipeName;
            }
            Assert.NotEqual(first, next);
            loading.Close();
        }
    }
}
