using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using SuperBrowser.IPC;
using SuperBrowserCommonShared.IPC;
using SuperBrowserCommonShared.Native;
using Xunit;

namespace Program.Tests.SuperBrowserShared
{
    /// <summary>
    /// CommonNativeIMP and CoreIPCChanne are static, so this runs serially with the other tests
    /// that set them.
    /// </summary>
    [Collection("SuperBrowserCommonShared serial")]
    public class PipeChannelTests
    {
        class Observer : ICoreIPCChanneObserver
        {
            public readonly BlockingCollection<string> Got = new BlockingCollection<string>();
            public void OnIPCMsg(string tag, DataStream dataStream) => Got.Add(dataStream.Data);
        }

        // The pipe channel Entrance registers: a message to itself through CoreIPCChanne, then one
        // from another process (a csharp script) addressed to this process's id, reach its observer.
        [Fact]
        public void SelfAndOtherProcessMessages_ReachTheObserver()
        {
            // Only the IPC slot is filled, because this test touches nothing else in
            // CommonNativeIMP.
            CommonNativeIMP.Init(new WinPipeIPCChanne { IpcType = IpcTypeEnum.NamedPipe }, null, null, null, null, null, null, null);
            CoreIPCChanne.Start();
            try
            {
                var observer = new Observer();
                // The observer is registered under the channel id wrapped in double underscores.
                // Both messages below reach it under that name.
                CoreIPCChanne.AddObserver("__" + CoreIPCChanne.GetChannelId() + "__", "self", observer);
                Assert.True(CoreIPCChanne.SendMsgSelf("Ping", new JObject { ["x"] = 1 }));
                Assert.True(observer.Got.TryTake(out var self, 10000));
                // The action name comes first as "Action", followed by the payload's own fields.
                Assert.Equal("{\"Action\":\"Ping\",\"x\":1}", self);

                var dir = System.AppDomain.CurrentDomain.BaseDirectory;
                // Each assembly the script touches is passed to csharp as a -r reference.
                var refs = string.Join(" ", new[] { "SuperBrowserShared", "Newtonsoft.Json", "NoticeShared", "Localization" }
                    .Select(n => $"-r:\"{Path.Combine(dir, n + ".dll")}\""));
                // After sending, the script stays up for 2 s before it ends.
                var code = "SuperBrowserCommonShared.Native.CommonNativeIMP.Init(new SuperBrowser.IPC.WinPipeIPCChanne(), null, null, null, null, null, null, null);"
                    + " SuperBrowserCommonShared.IPC.CoreIPCChanne.Start();"
                    + $" SuperBrowserCommonShared.IPC.CoreIPCChanne.SendMsgSelf(\"Hello\", null, {Process.GetCurrentProcess().Id});"
                    + " System.Threading.Thread.Sleep(2000);";
                // Inner quotes are escaped so the whole script reaches csharp as the single -e
                // argument.
                using (var other = Process.Start(new ProcessStartInfo("csharp", $"{refs} -e \"{code.Replace("\"", "\\\"")}\"") { UseShellExecute = false }))
                {
                    Assert.True(observer.Got.TryTake(out var fromOther, 30000));
                    // A null payload yields a message holding only "Action".
                    Assert.Equal("{\"Action\":\"Hello\"}", fromOther);
                    other.WaitForExit(10000);
                }
            }
            finally
            {
                // Stop sits in finally so the pipe channel never outlives the test.
                CoreIPCChanne.Stop();
            }
        }
    }
}
