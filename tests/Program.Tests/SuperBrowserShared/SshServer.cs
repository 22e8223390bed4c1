/*
 * Sets up a loopback sshd for the channel tests. It works in a fresh temp folder: it makes sure
 * the test user exists with a known password, generates a host key, and puts traceroute and ping
 * scripts first on the sessions' PATH. It then writes a config with password login and TCP
 * forwarding, starts sshd in the foreground and waits up to 5 s for its port to accept
 * connections. It runs useradd and chpasswd and creates /run/sshd, so the process needs the rights
 * for those commands. GetThroughSocks is a minimal SOCKS5 client aimed at the web server, and
 * Dispose stops the web server and sshd and removes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Program.Tests.SuperBrowserShared
{
    // A real OpenSSH server (Debian's openssh-server) on a free loopback port, with a test user that
    // logs in by password, and a loopback web server (the forwarder stand-in's plain-path side) that
    // answers "hello <path>".
    public sealed class SshServer : IDisposable
    {
        public const string User = "sbchannel21";
        public const string Password = "channel-pass-21";
        /// <summary>
        /// Picked before sshd starts and passed to it through the config's Port line.
        /// </summary>
        public readonly int Port = FreePort();
        /// <summary>
        /// Port 0 gives a free port, and the handler answers every method with "hello " plus the
        /// path.
        /// </summary>
        private readonly StandIn.Forwarder web = new StandIn.Forwarder("127.0.0.1", 0) { Api = (method, path, body) => "hello " + path };
        public int WebPort => web.Port;
        private readonly string dir = Path.Combine(Path.GetTempPath(), "sshd_" + Guid.NewGuid().ToString("N"));
        private readonly Process sshd;

        public SshServer()
        {
            Directory.CreateDirectory(dir);
            // id exits non-zero for an unknown user; the user is created without a home directory
            // (-M) and with /bin/sh, and the password is set again on every run.
            if (Run("id", User) != 0)
            {
                Run("useradd", "-M -s /bin/sh " + User);
            }
            Run("sh", $"-c \"echo {User}:{Password} | chpasswd\"");
            // sshd refuses to start without its privilege separation directory /run/sshd.
            Directory.CreateDirectory("/run/sshd");
            // -N "" gives the host key an empty passphrase so sshd can load it unattended.
            Run("ssh-keygen", $"-q -t ed25519 -N \"\" -f {dir}/host_key");
            // the sessions' traceroute (a private hop, then a public one) and ping
            Directory.CreateDirectory(Path.Combine(dir, "bin"));
            // Two hops, a private one and then a public one, for the public-IP trace; ping echoes
            // its second argument and reports a time with a fraction.
            File.WriteAllText(Path.Combine(dir, "bin", "traceroute"), "#!/bin/sh\necho \"traceroute to $1 ($1), 30 hops max\"\necho \" 1  (192.168.0.1)  0.210 ms\"\necho \" 2  (203.0.113.7)  0.480 ms\"\n");
            File.WriteAllText(Path.Combine(dir, "bin", "ping"), "#!/bin/sh\necho \"64 bytes from $2: icmp_seq=1 ttl=64 time=0.045 ms\"\n");
            Run("chmod", $"755 {dir}/bin/traceroute {dir}/bin/ping");
            // ListenAddress keeps sshd on loopback, and SetEnv puts the scripts folder first on
            // each session's PATH so the fake traceroute and ping are found first.
            File.WriteAllText(Path.Combine(dir, "sshd_config"), $"ListenAddress 127.0.0.1\nPort {Port}\nHostKey {dir}/host_key\nPidFile {dir}/pid\n" +
                $"PasswordAuthentication yes\nKbdInteractiveAuthentication no\nUsePAM no\nAllowTcpForwarding yes\nSetEnv PATH={dir}/bin:/usr/bin:/bin\n");
            // -D keeps sshd in the foreground so the Process handle is sshd itself and Dispose can
            // kill it; -E writes its log to the temp folder.
            sshd = Process.Start(new ProcessStartInfo("/usr/sbin/sshd", $"-D -E {dir}/sshd.log -f {dir}/sshd_config") { UseShellExecute = false });
            for (int i = 0; i < 50 && !CanConnect(Port); i++) Thread.Sleep(100);
        }

        // GET http://127.0.0.1:WebPort/path through a SOCKS5 endpoint (no auth); the response text.
        public string GetThroughSocks(string host, int port, string path)
        {
            using (var client = new TcpClient(host, port))
            {
                var s = client.GetStream();
                s.ReadTimeout = 5000;
                // Greeting: version 5, one method offered, method 0 (no authentication); the
                // two-byte reply is read but not checked.
                s.Write(new byte[] { 5, 1, 0 }, 0, 3);
                ReadExactly(s, 2);
                s.Write(new byte[] { 5, 1, 0, 1, 127, 0, 0, 1, (byte)(WebPort >> 8), (byte)WebPort }, 0, 10);
                // An IPv4 reply is 10 bytes, and its second byte is the status, where 0 means
                // success.
                var reply = ReadExactly(s, 10);
                if (reply[1] != 0) return "socks error " + reply[1];
                // HTTP/1.0 lets the server close after answering, so ReadToEnd returns the whole
                // response, headers first, which is why callers match its end.
                var request = Encoding.ASCII.GetBytes($"GET {path} HTTP/1.0\r\nHost: 127.0.0.1\r\n\r\n");
                s.Write(request, 0, request.Length);
                return new StreamReader(s).ReadToEnd();
            }
        }

        private static byte[] ReadExactly(Stream s, int n)
        {
            var b = new byte[n];
            // Read may return fewer bytes than asked for, so it loops until n bytes are in.
            for (int r = 0; r < n;) r += s.Read(b, r, n - r);
            return b;
        }

        /// <summary>
        /// Binding to port 0 lets the system choose a free port, which is read and then released
        /// for the caller to use.
        /// </summary>
        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private static bool CanConnect(int port)
        {
            try { using (new TcpClient("127.0.0.1", port)) return true; } catch (SocketException) { return false; }
        }

        /// <summary>
        /// Runs a command to completion and returns its exit code, with its output redirected away
        /// from the test log.
        /// </summary>
        private static int Run(string file, string args)
        {
            using (var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
            {
                p.WaitForExit();
                return p.ExitCode;
            }
        }

        public void Dispose()
        {
            web.Stop();
            // Kill throws InvalidOperationException when sshd has already exited; that case is
            // ignored so the folder is still removed.
            try { sshd.Kill(); sshd.WaitForExit(); } catch (InvalidOperationException) { }
            Directory.Delete(dir, true);
        }
    }
}
