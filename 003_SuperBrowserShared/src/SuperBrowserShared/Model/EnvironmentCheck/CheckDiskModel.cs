/*
 * Disk environment check exposed through the ICheck members. The constructor is private, so
 * callers reach the type only through the static Instance accessor and never construct it. Status
 * reads return the checkStatus field as it stands.
 */
using Newtonsoft.Json.Linq;
using System.Threading;

namespace SuperBrowserShared.Model.EnvironmentCheck
{
    public class CheckDiskModel : ICheck
    {
        private Thread thread;//监控线程
        private DiskInfo diskInfo;//硬盘信息
        private static CheckDiskModel instance;

        static object loc;
        long timeStamp;
        CheckStatus checkStatus;
        public static CheckDiskModel Instance()
        {
            return instance;
        }
        /// <summary>
        /// Runs once before the type is first used, creating the shared lock object loc and leaving
        /// the static instance null.
        /// </summary>
        static CheckDiskModel()
        {
            instance = null;
            loc = new object();
        }
        private CheckDiskModel()
        {
        }

        public void Start()
        {
        }

        private void CheckDisk()
        {
         
        }

        public void Stop()
        {
            
        }

        public CheckStatus GetCheckStatus()
        {
            return checkStatus;
        }

        public JObject GetCheckResult()
        {
            return null;
        }

        public long GetTimeStamp()
        {
            return 0;
        }

        public void StartOptimize(JObject data)
        {

        }
    }
}
