using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using SuperBrowserCommonShared.IPC;
using SuperBrowserCommonShared.Native;
using Xunit;

namespace Program.Tests.SuperBrowserCommonShared
{
    public class NativeRegistryTests
    {
        class Channel : INativeCoreIPCChanne
        {
            public readonly List<string> Sent = new List<string>();
            public bool IsStart { get; private set; }
            public string GetChannelId() { return IsStart ? "ch-1" : null; }
            public void AddObserver(string tag, string name, ICoreIPCChanneObserver observer) { }
            public void RemoveObserver(string tag) { }
            public void Start() { IsStart = true; }
            public void Stop() { IsStart = false; }
            public void ReStart() { Start(); }
            public bool SendMsgSelf(string action, JObject jsonData, int? processId) { Sent.Add(action); return IsStart; }
            public Task SendMsg(string tag, string action, JObject jsonData, string tagex) { Sent.Add(tag + "/" + action); return Task.FromResult(0); }
        }

        class Db : INativeSQLLite
        {
            public string Path;
            public object Clone() { return new Db(); }
            public void ConnectDatabase(string path, string pwd) { Path = path; }
        }

        [Fact]
        public void RegisteredHelpersServeTheFacadeAndEachDatabaseCaller()
        {
            var channel = new Channel();
            var prototype = new Db();
            CommonNativeIMP.Init(channel, null, null, null, null, null, prototype, null);

            Assert.False(CoreIPCChanne.NotifyAppActive());
            CoreIPCChanne.Start();
            Assert.True(CoreIPCChanne.IsStart);
            Assert.Equal("ch-1", CoreIPCChanne.GetChannelId());
            Assert.True(CoreIPCChanne.SendMsgSelf("Reload"));
            CoreIPCChanne.SendMsg("__ch-1__", "Close").Wait();
            Assert.Equal(new[] { "AppActive", "Reload", "__ch-1__/Close" }, channel.Sent);

            var db = (Db)CommonNativeIMP.OpenSQLLite("a.db");
            Assert.NotSame(prototype, db);
            Assert.Equal("a.db", db.Path);
            Assert.Null(prototype.Path);
        }
    }
}
