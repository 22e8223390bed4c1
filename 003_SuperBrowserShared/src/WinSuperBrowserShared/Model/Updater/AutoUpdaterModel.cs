using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Localization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NoticeShared;
using SuperBrowserShared;

namespace WinSuperBrowserShared.Model.Updater
{
    //主程序一侧的升级：从升级服务器取升级信息（BaseConfig.UpdateUrl），启动 FenviDex 下载、校验、解压所选版本
    public class AutoUpdaterModel
    {
        public static readonly string UpdaterFileName = "FenviDex.exe";
        //FenviDex 升级窗口的管道名
        public const string PipeName = "FenviDex.Updater";

        //升级信息：AppEntity 形式的条目
        public JArray UpdateInfos { get; private set; }

        //取升级信息，返回条目数；取不到时返回 -1
        public int LoadUpdateInfos()
        {
            try
            {
                // A failed download or parse leaves UpdateInfos as it was and returns -1.
                using (WebClient web = new WebClient { Encoding = Encoding.UTF8 })
                {
                    UpdateInfos = JArray.Parse(web.DownloadString(BaseConfig.UpdateUrl));
                }
                return UpdateInfos.Count;
            }
            catch (Exception e)
            {
                BaseConfig.Log.Write("AutoUpdaterModel: no update info, " + e.Message);
                return -1;
            }
        }

        //以加密的 AppEntity 参数启动 FenviDex；返回是否已启动
        public bool Update(string version, Action<int, double> action)
        {
            // Version must match as an exact string; with no infos loaded or no match, nothing
            // starts.
            JToken info = UpdateInfos?.FirstOrDefault(i => (string)i["Version"] == version);
            if (info == null)
            {
                return false;
            }
            AppEntity entity = info.ToObject<AppEntity>();
            // Lan carries the client's current language to the updater.
            entity.Lan = LocalizerManager.Instance.CurrentLanguage;
            //安装目录的同级目录，以版本命名：升级时与安装目录交换
            entity.UploadRootPath = Path.Combine(Path.GetDirectoryName(BaseConfig.AppPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)), version);
            Process updater;
            try
            {
                // The entity goes encrypted as the single command-line argument; with
                // UseShellExecute off the exe is started directly.
                updater = Process.Start(new ProcessStartInfo(Path.Combine(BaseConfig.AppPath, UpdaterFileName), EncryptionHelpers.EncryptMsg(JsonConvert.SerializeObject(entity))) { UseShellExecute = false });
            }
            catch (Exception e)
            {
                BaseConfig.Log.Write("AutoUpdaterModel: updater not started, " + e.Message);
                return false;
            }
            // Progress is polled on the thread pool; true means only that the updater process
            // started.
            Task.Run(() => ReportProgress(updater, action));
            return true;
        }

        //升级窗口开着时经管道问其状态 {"Version","Status","Progress"}，有变化就报给 action
        private static void ReportProgress(Process updater, Action<int, double> action)
        {
            string last = null;
            // Polls every half second until the updater exits, opening a fresh pipe connection on
            // each poll.
            while (!updater.HasExited)
            {
                Thread.Sleep(500);
                try
                {
                    using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", PipeName, PipeDirection.InOut))
                    {
                        // Waits at most 500 ms for the window's pipe; a timeout lands in the catch
                        // and the next poll tries again.
                        pipe.Connect(500);
                        byte[] request = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { Version = 1, Message = "state" }));
                        pipe.Write(request, 0, request.Length);
                        // One read of up to 512 bytes is taken as the whole reply.
                        byte[] reply = new byte[512];
                        // The reply's Message is itself JSON text holding Version, Status and
                        // Progress.
                        string state = (string)JObject.Parse(Encoding.UTF8.GetString(reply, 0, pipe.Read(reply, 0, reply.Length)))["Message"];
                        // Only a changed state string is reported, so action never hears the same
                        // state twice in a row; action may be null.
                        if (state != last)
                        {
                            last = state;
                            JObject s = JObject.Parse(state);
                            action?.Invoke((int)s["Status"], (double)s["Progress"]);
                        }
                    }
                }
                catch (Exception)
                {
                    //窗口还没开或刚关闭
                }
            }
        }
    }
}
