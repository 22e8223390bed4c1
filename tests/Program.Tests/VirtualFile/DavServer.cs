using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Program.Tests.VirtualFile
{
    /// <summary>
    /// The WebDAV server stand-in (stubs/WebDav/httpd.conf: Debian's apache2 with mod_dav_fs) on a free loopback
    /// port, serving a temp folder's data/ (Data), with its change notices (stubs/DavNotify, a program beside the
    /// tests); apache is ended with SIGTERM so its children end too.
    /// </summary>
    public sealed class DavServer : IDisposable
    {
        /// <summary>
        /// A fresh folder per server, so parallel servers never share data or locks.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "dav-" + Guid.NewGuid().ToString("N"));
        public readonly int Port;
        private readonly Process apache;
        private readonly Process notify;

        public string Data => Path.Combine(Root, "data");

        public string Url => "http://127.0.0.1:" + Port + "/";

        public DavServer()
        {
            Directory.CreateDirectory(Data);
            Directory.CreateDirectory(Path.Combine(Root, "lock"));
            // Opened to every user so that apache's processes can write to the data and lock
            // folders.
            Run("chmod", $"-R 777 {Root}");
            Port = FreePort();
            var notifyPort = FreePort();
            notify = Process.Start(new ProcessStartInfo("mono", $"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DavNotify.exe")} {Data} {notifyPort}") { UseShellExecute = false, RedirectStandardOutput = true });
            // The notifier's first output line means it is listening, so apache starts only after
            // that.
            notify.StandardOutput.ReadLine();
            var start = new ProcessStartInfo("/usr/sbin/apache2", $"-f {Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WebDav", "httpd.conf")} -D FOREGROUND") { UseShellExecute = false };
            start.EnvironmentVariables["DAV_ROOT"] = Root;
            start.EnvironmentVariables["DAV_PORT"] = Port.ToString();
            start.EnvironmentVariables["DAV_NOTIFY_PORT"] = notifyPort.ToString();
            apache = Process.Start(start);
            // Up to 50 tries, 100 ms apart (5 s), until apache accepts a connection.
            for (var i = 0; i < 50; i++, Thread.Sleep(100))
                try { using (new TcpClient("127.0.0.1", Port)) return; } catch (SocketException) { }
            // The log under Root holds apache's reason for failing.
            throw new InvalidOperationException("apache2 did not start: " + File.ReadAllText(Path.Combine(Root, "error.log")));
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The port is released on Stop so that the next process can bind it.
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void Run(string file, string args)
        {
            using (var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false }))
                p.WaitForExit();
        }

        public void Dispose()
        {
            // SIGTERM lets apache end its children. Process.Kill would send SIGKILL to the parent
            // alone.
            Run("kill", "-TERM " + apache.Id);
            apache.WaitForExit(5000);
            notify.Kill();
            notify.WaitForExit(5000);
            // Deleted last, once neither process still holds files in it.
            Directory.Delete(Root, true);
        }
    }
}
