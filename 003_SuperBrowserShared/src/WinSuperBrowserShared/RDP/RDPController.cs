using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperBrowserShared;
using SuperBrowserShared.RDP;
using RDPInfo = vps.RDPInfo;

namespace WinSuperBrowserShared.RDP
{
    /// <summary>
    /// Runs one remote desktop session: writes the RDPInfo to a temp file, starts
    /// RemoteDesktopLauncher.exe "file" pipe from beside the main exe and reads the states it
    /// reports ({"id","state","reason"}) with NoticeShared's pipe server.
    /// </summary>
    public class RDPController : IRDPController
    {
        public const string LauncherFileName = "RemoteDesktopLauncher.exe";

        private readonly RDPInfo info;
        private NoticeShared.NamedPipeServer server;
        private Process launcher;
        private string infoFile;

        public string State { get; private set; }

        public event Action<string, int> StateChanged;

        public RDPController(RDPInfo info)
        {
            this.info = info;
        }

        public bool Start()
        {
            var exe = Path.Combine(BaseConfig.AppPath, LauncherFileName);
            if (!File.Exists(exe))
            {
                BaseConfig.Log.Write("RDPController: " + exe + " not found");
                return false;
            }
            var pipe = $"{Process.GetCurrentProcess().Id}_{Guid.NewGuid():N}_rdp";
            infoFile = Path.GetTempFileName();
            File.WriteAllText(infoFile, JsonConvert.SerializeObject(info));
            server = new NoticeShared.NamedPipeServer(pipe, OnReport);
            // Own thread, so the pipe listens before the launcher's first report.
            new Thread(server.StartPipeServer) { IsBackground = true }.Start();
            try
            {
                launcher = Process.Start(new ProcessStartInfo(exe, $"\"{infoFile}\" {pipe}") { UseShellExecute = false });
                return true;
            }
            catch (Exception e)
            {
                BaseConfig.Log.WriteException(e);
                Stop();
                return false;
            }
        }

        public void Close()
        {
            if (launcher != null && !launcher.HasExited)
                launcher.Kill();
            Stop();
        }

        private void OnReport(string data)
        {
            // The launcher has read the info by its first report; "" means it has gone.
            DeleteInfoFile();
            if (data == string.Empty)
            {
                Stop();
                return;
            }
            var report = JObject.Parse(data);
            State = (string)report["state"];
            StateChanged?.Invoke(State, (int?)report["reason"] ?? 0);
        }

        private void Stop()
        {
            server?.StopPipeServer();
            DeleteInfoFile();
        }

        private void DeleteInfoFile()
        {
            var file = Interlocked.Exchange(ref infoFile, null);
            if (file != null)
                File.Delete(file);
        }
    }
}
