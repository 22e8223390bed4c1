/*
 * Tests the native facade: CommonNativeIMP.Init registers implementations, a WinCoreIPCChanne in
 * its first slot and a database prototype in its seventh, and the static CoreIPCChanne calls and
 * OpenSQLLite then go through them. The channel test starts, stops and restarts the one static
 * channel and sends messages to itself, caught by an observer registered under the channel id
 * wrapped in double underscores. The database test checks that each caller gets its own connected
 * clone. The collection attribute keeps these tests from running alongside others of that
 * collection, since the registrations are static.
 */
using System.Threading;
using Newtonsoft.Json.Linq;
using SuperBrowser.IPC;
using SuperBrowser.IPC.Launcher;
using SuperBrowserCommonShared.IPC;
using SuperBrowserCommonShared.Native;
using Xunit;

namespace Program.Tests.SuperBrowserCommonShared
{
    [Collection("SuperBrowserCommonShared serial")]
    public class NativeRegistryTests
    {
        /// <summary>
        /// Keeps the last message and sets Got, so the test thread can wait for delivery from the
        /// channel's thread.
        /// </summary>
        class Observer : ICoreIPCChanneObserver
        {
            public string Tag;
            public DataStream Data;
            public readonly ManualResetEventSlim Got = new ManualResetEventSlim();
            public void OnIPCMsg(string tag, DataStream dataStream) { Tag = tag; Data = dataStream; Got.Set(); }
        }

        /// <summary>
        /// Records the path it was connected to; Clone returns a new Db that is not yet connected.
        /// </summary>
        class Db : INativeSQLLite
        {
            public string Path;
            public object Clone() { return new Db(); }
            public void ConnectDatabase(string path, string pwd) { Path = path; }
            public int SqlUpdate(string sql, System.Collections.Generic.Dictionary<string, string> parms) { return 0; }
            public System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, string>> SqlSelect(string sql, System.Collections.Generic.Dictionary<string, string> parms) { return null; }
        }

        [Fact]
        public void FacadeSendsToItselfThroughTheRegisteredChannel()
        {
            CommonNativeIMP.Init(new WinCoreIPCChanne(), null, null, null, null, null, null, null);
            // Before Start the channel is not running, so a send to itself reports false.
            Assert.False(CoreIPCChanne.SendMsgSelf("Ping"));
            // a stop before the channel's thread has shown its form ends that channel quietly
            CoreIPCChanne.Start();
            CoreIPCChanne.Stop();
            Assert.Null(CoreIPCChanne.GetChannelId());

            CoreIPCChanne.Start();
            try
            {
                // Waits up to 100 × 50 ms, five seconds, for IsStart before reading the id.
                for (int i = 0; i < 100 && !CoreIPCChanne.IsStart; i++)
                {
                    Thread.Sleep(50);
                }
                string id = CoreIPCChanne.GetChannelId();
                Assert.NotNull(id);

                var observer = new Observer();
                // Self-messages reach observers registered under the tag "__<id>__" with the name
                // "self".
                CoreIPCChanne.AddObserver("__" + id + "__", "self", observer);
                Assert.True(CoreIPCChanne.SendMsgSelf("Ping", new JObject { ["x"] = 1, [LauncherConstant.EXTRA_METHOD_EX] = "old" }));

                Assert.True(observer.Got.Wait(5000));
                var data = JObject.Parse(observer.Data.Data);
                Assert.Equal("Ping", (string)data["Action"]);
                Assert.Equal(1, (int)data["x"]);
                // The head of that name is not the "old" value passed in the payload.
                Assert.NotEqual("old", observer.Data.GetHead(LauncherConstant.EXTRA_METHOD_EX));

                // A restart makes a new channel (new id); the old form's closing leaves it running.
                observer.Got.Reset();
                CoreIPCChanne.ReStart();
                // Polls until the id differs from the old one, then sleeps 500 ms more so the old
                // form has closed before IsStart is checked.
                for (int i = 0; i < 100 && (CoreIPCChanne.GetChannelId() ?? id) == id; i++)
                {
                    Thread.Sleep(50);
                }
                Thread.Sleep(500);
                Assert.True(CoreIPCChanne.IsStart);
                // Observers are keyed by the channel id, so the observer is added again under the
                // new id.
                CoreIPCChanne.AddObserver("__" + CoreIPCChanne.GetChannelId() + "__", "self", observer);
                Assert.True(CoreIPCChanne.SendMsgSelf("Pong"));
                Assert.True(observer.Got.Wait(5000));
            }
            finally
            {
                CoreIPCChanne.Stop();
            }
            Assert.False(CoreIPCChanne.IsStart);
        }

        [Fact]
        public void EachDatabaseCallerGetsItsOwnConnectedClone()
        {
            var prototype = new Db();
            CommonNativeIMP.Init(null, null, null, null, null, null, prototype, null);

            // OpenSQLLite hands "a.db" to the clone's ConnectDatabase, and the prototype stays
            // unconnected.
            var db = (Db)CommonNativeIMP.OpenSQLLite("a.db");

            Assert.NotSame(prototype, db);
            Assert.Equal("a.db", db.Path);
            Assert.Null(prototype.Path);
        }
    }
}
