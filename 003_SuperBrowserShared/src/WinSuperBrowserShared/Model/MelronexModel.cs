using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperBrowserShared;
using SuperBrowserShared.Native;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace WinSuperBrowserShared.Model
{
    // The host (MelroNex.exe) serves NoticeShared's pipe; these aliases sit inside the namespace so that they win over
    // WinSuperBrowserShared's own pipe classes of the same names.
    using NamedPipeClient = NoticeShared.NamedPipeClient;
    using NamedPipeServer = NoticeShared.NamedPipeServer;

    public class MelronexModel : SuperBrowserShared.Native.iMelronexHelper
    {
        private static string AppName { get; }
        private static string serviceUrl { get; }

        /// <summary>
        /// The VirtualFile engine's host program, beside the main program.
        /// </summary>
        public static string MelronexAppPath
        {
            get
            {
                return Path.Combine(BaseConfig.AppPath, "MelroNex.exe");
            }
        }

        private static string ServerName
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Prefix of each user's host pipe.
        /// </summary>
        private static string ClientName
        {
            get
            {
                return "melronex_";
            }
        }

        private static string ServerDataCache
        {
            get
            {
                return null;
            }
        }

        public MelronexModel()
        {
            pipeClients = new Dictionary<string, NamedPipeClient>();
        }

        private static string logFile
        {
            get
            {
                return null;
            }
        }

        static MelronexModel()
        {
            AppName = "DemoMelroNex_test";
            // The address is fixed when the class is first touched and cannot change afterwards,
            // since the property has no setter.
            serviceUrl = "http://203.0.113.186";
        }

        private class DataInfo
        {
            public class Permission
            {
                public bool rename;
                public bool upload;
                public bool delete;

                public Permission()
                {
                }
            }

            /// <summary>
            /// Most fields are typed object, so their JSON shape depends on whatever value is
            /// assigned.
            /// </summary>
            public int Type;
            public object AppName;
            public object UserName;
            public object DiscName;
            public object serverUrl;
            public object localPath;
            public object serverDataPath;
            public Dictionary<string, string> heads;
            public object permission;

            public DataInfo()
            {
            }
        }

        private static NamedPipeServer namedPipeServer;
        private Dictionary<string, NamedPipeClient> pipeClients;

        /// <summary>
        /// Starts the user's host (one a user, on its own pipe) and has it serve rootPath from the server
        /// (BaseConfig.MelronexUrl when set, else serviceUrl) with the user's permission.
        /// </summary>
        public void Start(string usname, string showname, string rootPath, JObject permission)
        {
            if (!pipeClients.ContainsKey(usname))
            {
                Process.Start(new ProcessStartInfo(MelronexAppPath, ClientName + usname) { UseShellExecute = false });
                pipeClients[usname] = new NamedPipeClient(ClientName + usname);
            }
            SendToMelroNex(usname, new DataInfo
            {
                Type = 0,
                AppName = AppName,
                UserName = usname,
                DiscName = showname,
                serverUrl = string.IsNullOrEmpty(BaseConfig.MelronexUrl) ? serviceUrl : BaseConfig.MelronexUrl,
                localPath = rootPath,
                serverDataPath = usname,
                heads = new Dictionary<string, string>(),
                permission = permission
            });
        }

        public void Refresh(string usname)
        {
            if (pipeClients.ContainsKey(usname))
                SendToMelroNex(usname, new DataInfo { Type = 1, UserName = usname });
        }

        /// <summary>
        /// The user's host stops its engine and ends.
        /// </summary>
        public void Stop(string usname)
        {
            if (!pipeClients.TryGetValue(usname, out var client))
                return;
            SendToMelroNex(usname, new DataInfo { Type = 2, UserName = usname }).Wait();
            pipeClients.Remove(usname);
            client.Dispose();
        }

        /// <summary>
        /// The host listens once it has started, so a message is tried again for up to 10 s.
        /// </summary>
        private Task SendToMelroNex(string usname, DataInfo info)
        {
            var client = pipeClients[usname];
            var message = JsonConvert.SerializeObject(info);
            return Task.Run(async () =>
            {
                for (var i = 0; i < 50 && !client.SendMessage(message); i++)
                    await Task.Delay(200);
            });
        }
    }
}
