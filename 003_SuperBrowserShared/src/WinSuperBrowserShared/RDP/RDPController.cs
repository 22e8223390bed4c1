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
        private int ended;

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
                launcher = new Process { StartInfo = new ProcessStartInfo(exe, $"\"{infoFile}\" {pipe}") { UseShellExecute = false }, EnableRaisingEvents = true };
                // A launcher that exits before any report never joined the pipe, so no drop tells of it.
                launcher.Exited += (s, e) => { if (State == null) Gone(); };
                return launcher.Start();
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
            Gone();
        }

        private void OnReport(string data)
        {
            // The launcher has read the info by its first report; "" means it has gone.
            DeleteInfoFile();
            if (data == string.Empty)
            {
                Gone();
                return;
            }
            var report = JObject.Parse(data);
            Report((string)report["state"], (int?)report["reason"] ?? 0);
        }

        private void Report(string state, int reason)
        {
            // The session ends once: by the launcher's report or by the launcher going without it.
            if (state == "disconnected" && Interlocked.Exchange(ref ended, 1) == 1)
                return;
            State = state;
            StateChanged?.Invoke(state, reason);
        }

        /// <summary>The launcher has gone (closed, exited or its pipe dropped): the session has ended.</summary>
        private void Gone()
        {
            Stop();
            Report("disconnected", 0);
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
