using System;
using System.IO;
using SuperBrowserShared.Config;
using SuperBrowserShared.Network;
using Xunit;

namespace Program.Tests.SuperBrowserShared
{
    // The config folder (Global.CONFIGPATH) is a temp folder holding sysconfig.cfg and channel_list.
    [Collection(nameof(NetworkTests))]
    public class ServerApiConfigTests : IDisposable, IServerApiConfigObserver
    {
        /// <summary>
        /// One folder per instance, and xUnit makes one instance per test. Dispose deletes it with
        /// everything in it.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "apicfg_" + Guid.NewGuid().ToString("N"));
        private string notifiedKey;

        public ServerApiConfigTests()
        {
            Directory.CreateDirectory(dir);
            // Global.CONFIGPATH is static. Sharing NetworkTests' collection keeps tests that set
            // it from running at once.
            Global.CONFIGPATH = dir;
        }

        public void Dispose()
        {
            // Removing the observer stops a later test's line change from calling into a disposed
            // instance.
            ServerApiConfig.RemoveObserver(this);
            Directory.Delete(dir, true);
        }

        public void OnNotifyNetLineKeyChange(string key)
        {
            notifiedKey = key;
        }

        public void OnNetLineInfoChange() { }

        public void OnSipLineInfoChange() { }

        [Fact]
        public void ChannelComesFromTheChannelFile()
        {
            // "CH7-DISK1" must give the channel "CH7", the part before the hyphen, found by the
            // file method.
            File.WriteAllText(Path.Combine(dir, "channel_list"), "CH7-DISK1");

            var config = ServerApiConfig.LoadConfigWithChannelFile();

            Assert.Equal("CH7", (string)config[Settings.KEY_CHANNEL]);
            Assert.Equal(ChannelPositionMethod.METHOD_FILE, (string)config[Settings.KEY_CHANNEL_POSITION]);
        }

        [Fact]
        public void ChosenNetLineIsUsedAndObserversHearOfIt()
        {
            File.WriteAllText(Path.Combine(dir, "sysconfig.cfg"), "{\"NET_LINE_CONFIG\":{\"LINE_LIST\":{" +
                "\"L1\":{\"caldetrowg\":\"http://127.0.0.1:1/one/\"},\"L2\":{\"caldetrowg\":\"http://127.0.0.1:2/two/\"}}}}");
            ServerApiConfig.Init();
            ServerApiConfig.AddObserver(this);

            // Observers are told synchronously: notifiedKey is checked right after the call.
            ServerApiConfig.SetSelectNetLineKey("L2");

            Assert.Equal("L2", notifiedKey);
            Assert.Equal("http://127.0.0.1:2/two", ServerApiConfig.GetNetLineUrl());
        }
    }
}
