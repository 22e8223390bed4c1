/*
 * Drives OpenLoading, which sends JSON show and close messages over a named pipe to a loading
 * popup, and plays that popup with LoadingApp. LoadingApp runs a NoticeShared pipe server on
 * LoadingPipeName and a client on the reply pipe that sends a heartbeat each second. Show messages
 * are held and flushed every 500 ms, or just before a close (type 0); each flush records its
 * latest show, and a close is recorded after it. Once the reply pipe is no longer connected, the
 * app stops its server and sets Ended, which lets the tests check ordering, a close arriving
 * before the popup starts, and relaunching after the popup has gone.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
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
        /// <summary>
        /// Connects to the reply pipe under the name the popup uses (current session id,
        /// underscore, ReplyPipeName) within 10 s; the caller owns the stream, and disposing it
        /// makes the popup look gone to the launcher.
        /// </summary>
        private static NamedPipeClientStream Heartbeat(OpenLoading loading)
        {
            var stream = new NamedPipeClientStream($"{Process.GetCurrentProcess().SessionId}_{loading.ReplyPipeName}");
            stream.Connect(10000);
            return stream;
        }

        // LoadingUI's App (002 LoadingUI/App.xaml.cs) without its window: the same pipe server, queue
        // (shown every 500 ms), close branch, echo and heartbeat; what SetData gets is recorded, Exit ends it.
        private class LoadingApp
        {
            /// <summary>
            /// Show messages (type other than "0") waiting for the next flush; read and cleared
            /// only under lockobj.
            /// </summary>
            private readonly List<string> showList = new List<string>();
            /// <summary>
            /// Outgoing messages wait here until the reply client is connected; locked on itself,
            /// separate from lockobj.
            /// </summary>
            private readonly Queue<string> msgQueue = new Queue<string>();
            private readonly object lockobj = new object();
            /// <summary>
            /// Set by the heartbeat thread; until it connects, SendToServer only queues.
            /// </summary>
            private NamedPipeClientStream mPipeClient;
            /// <summary>
            /// Every message treated as handled, in order: the shown message of each flush, and
            /// each close.
            /// </summary>
            public readonly BlockingCollection<string> Handled = new BlockingCollection<string>();
            /// <summary>
            /// Set only after the pipe server has been stopped.
            /// </summary>
            public readonly ManualResetEventSlim Ended = new ManualResetEventSlim();

            public LoadingApp(OpenLoading loading)
            {
                // Empty messages are ignored; a close first flushes pending shows so they are
                // recorded ahead of it. The numeric type 0 gives the string "0" through ToString.
                var server = new global::NoticeShared.NamedPipeServer(loading.LoadingPipeName, datastr =>
                {
                    if (string.IsNullOrEmpty(datastr)) return;
                    lock (lockobj)
                    {
                        if (JObject.Parse(datastr)["type"].ToString() != "0") { showList.Add(datastr); return; }
                        ShowQueued();
                        Handled.Add(datastr);
                    }
                });
                server.AsyncStartPipeServer();
                // Flusher thread: every 500 ms until Ended, flushes pending shows; as a background
                // thread it does not keep the test process alive.
                new Thread(() => { while (!Ended.IsSet) { lock (lockobj) ShowQueued(); Thread.Sleep(500); } }) { IsBackground = true }.Start();
                var clientName = $"{Process.GetCurrentProcess().SessionId}_{loading.ReplyPipeName}";
                new Thread(() =>
                {
                    try
                    {
                        // Connects within 10 s, then sends the pipe name as a heartbeat each
                        // second while connected; a timeout or a broken pipe throws, the empty
                        // catch swallows it, and teardown follows.
                        mPipeClient = new NamedPipeClientStream(clientName);
                        mPipeClient.Connect(10000);
                        while (mPipeClient.IsConnected)
                        {
                            SendToServer(clientName);
                            Thread.Sleep(1000);
                        }
                    }
                    catch
                    {
                    }
                    // Stops the server before setting Ended, so a test that sees Ended also sees
                    // the server stopped.
                    server.StopPipeServer();
                    Ended.Set();
                }) { IsBackground = true }.Start();
            }

            /// <summary>
            /// Records only the newest pending show but echoes every one back; for example, with A
            /// then B pending, Handled gets B and the reply pipe gets A, then B. Callers hold
            /// lockobj.
            /// </summary>
            private void ShowQueued()
            {
                if (showList.Count == 0) return;
                Handled.Add(showList.Last());
                foreach (var item in showList)
                    SendToServer(item);
                showList.Clear();
            }

            /// <summary>
            /// Each message is encrypted with EncryptionHelpers.EncryptMsg, terminated with '\0'
            /// and written as UTF-8. Messages queued before the client connects go out in order
            /// with the first send after it connects.
            /// </summary>
            private void SendToServer(string msg)
            {
                lock (msgQueue)
                {
                    msgQueue.Enqueue(msg);
                    if (mPipeClient != null && mPipeClient.IsConnected)
                        while (msgQueue.Count > 0)
                        {
                            var buffer = Encoding.UTF8.GetBytes(EncryptionHelpers.EncryptMsg(msgQueue.Dequeue()) + '\0');
                            mPipeClient.Write(buffer, 0, buffer.Length);
                        }
                }
            }
        }

        // Shows and a close at the normal pace: the popup handles each, then ends as its reply pipe goes.
        [Fact]
        public void Popup_GetsMessageProgressAndClose_ThenEnds()
        {
            // The factory returns the window through an interface; the cast object must be the
            // same one NativeIMP keeps as OpenLoading.
            var loading = (OpenLoading)NativeIMP.CreateOpenLoadingWindow("core", 1, 10);
            Assert.Same(loading, NativeIMP.OpenLoading);
            // Sent before the popup exists, so it has to wait for the app's pipe server.
            loading.ShowMessage("t", "m");
            var app = new LoadingApp(loading);
            // The pauses give the 500 ms flusher time to handle each show on its own; otherwise
            // only the later show of a batch would be recorded.
            Thread.Sleep(1000);
            loading.ShowProcess("t", 40);
            Thread.Sleep(1000);
            loading.Close();
            foreach (var expected in new[] { "{\"type\":1,\"title\":\"t\",\"message\":\"m\"}", "{\"type\":2,\"title\":\"t\",\"process\":40}", "{\"type\":0}" })
            {
                Assert.True(app.Handled.TryTake(out var json, 10000));
                Assert.Equal(expected, json);
            }
            // Ended is set only once the reply pipe drops, so this checks that the launcher lets
            // go of the reply pipe after the close.
            Assert.True(app.Ended.Wait(5000));
        }

        // A close sent right after a show, the popup starting sooner or later: it handles the close and ends.
        [Fact]
        public void CloseRightAfterShow_IsHandledByThePopup()
        {
            var loading = NativeIMP.CreateOpenLoadingWindow("core", 3, 5);
            for (var round = 0; round < 5; round++)
            {
                loading.ShowProcess("t", round);
                loading.Close();
                // Round r waits r × 300 ms (0, 300, …, 1200 ms) before the popup starts, so the
                // close has been waiting for a different time in each round.
                Thread.Sleep(round * 300);
                var app = new LoadingApp((OpenLoading)loading);
                string json = null;
                // Shows may or may not be recorded before the close, so entries are skipped until
                // the close JSON arrives or 5 s pass with nothing.
                while (json != "{\"type\":0}" && app.Handled.TryTake(out json, 5000)) { }
                Assert.Equal("{\"type\":0}", json);
                Assert.True(app.Ended.Wait(5000));
            }
        }

        [Fact]
        public void PopupThatEnded_IsStartedAnewByTheNextShow()
        {
            var loading = new OpenLoading("core", 2, 10);
            loading.ShowMessage("t", "m");
            var first = loading.LoadingPipeName;
            // Connecting and at once disposing the heartbeat stream makes the launcher see its
            // popup end.
            Heartbeat(loading).Dispose();
            string next = first;
            // Up to 300 tries × 100 ms = 30 s; a show after the popup has gone starts a new one
            // under a new pipe name, and the loop stops once the name changes.
            for (var i = 0; i < 300 && next == first; i++, Thread.Sleep(100))
            {
                loading.ShowProcess("t", 50);
                next = loading.LoadingPipeName;
            }
            Assert.NotEqual(first, next);
            loading.Close();
        }
    }
}
