using System;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;
using SuperBrowserShared;
using WinSuperBrowserShared.Model;
using Xunit;

namespace Program.Tests.SuperBrowserShared
{
    // MelroNex.exe lies beside the test assembly (BaseConfig.AppPath); BaseConfig.MelronexUrl points it at a
    // folder here, whose subfolder named by the user is the user's remote storage.
    public class MelronexModelTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "melronex_" + Guid.NewGuid().ToString("N"));
        private readonly string usname = "u" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public void Dispose()
        {
            BaseConfig.MelronexUrl = "";
            Directory.Delete(dir, true);
        }

        [Fact]
        public void Start_runs_the_host_on_the_users_server_folder_and_Stop_ends_it()
        {
            var user = Path.Combine(dir, "User");
            var store = Path.Combine(dir, "Store", usname);
            Directory.CreateDirectory(user);
            Directory.CreateDirectory(store);
            BaseConfig.MelronexUrl = new Uri(Path.Combine(dir, "Store")).AbsoluteUri;
            var model = new MelronexModel();

            model.Start(usname, "Test", user, JObject.Parse("{\"rename\":true,\"upload\":true,\"delete\":true}"));
            // A file made locally reaches the server folder once the host's engine runs.
            for (var i = 0; i < 100 && !File.Exists(Path.Combine(store, "local.txt")); i++)
            {
                File.WriteAllText(Path.Combine(user, "local.txt"), "mine " + i);
                Thread.Sleep(200);
            }
            Assert.True(File.Exists(Path.Combine(store, "local.txt")));

            model.Stop(usname);
            var pipe = new global::NoticeShared.NamedPipeClient("melronex_" + usname);
            for (var i = 0; i < 50 && pipe.SendMessage("{\"Type\":2}"); i++)
                Thread.Sleep(100);
            Assert.False(pipe.SendMessage("{\"Type\":2}"));
        }
    }
}
