using Newtonsoft.Json.Linq;
using SuperBrowserShared.Native;
using System.Collections.Generic;
using System.Threading.Tasks;
using WinSuperBrowserShared.Model.Native;

namespace WinSuperBrowserShared.Model
{
    public class MelronexModel : SuperBrowserShared.Native.iMelronexHelper
    {
        private static string AppName { get; }
        private static string serviceUrl { get; }

        /// <summary>
        /// Every path property returns null, so callers must check for null before building paths
        /// from them.
        /// </summary>
        public static string MelronexAppPath
        {
            get
            {
                return null;
            }
        }

        private static string ServerName
        {
            get
            {
                return null;
            }
        }

        private static string ClientName
        {
            get
            {
                return null;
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
        /// Start, Refresh and Stop accept their arguments and return at once, so callers get no
        /// session and no error.
        /// </summary>
        public void Start(string usname, string showname, string rootPath, JObject permission)
        {
            return;
        }

        public void Refresh(string usname)
        {
            return;
        }

        public void Stop(string usname)
        {
            return;
        }

        private Task SendToMelroNex(string usname, DataInfo info)
        {
            // This returns null rather than a completed task, so awaiting the result throws a
            // NullReferenceException.
            return null;
        }
    }
}
