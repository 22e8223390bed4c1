/*
 * Launches a Caddy process that serves TLS for a scheme and address and reverse-proxies to a local
 * port. Start does the setup once. It searches a directory tree for .crt and .key files and picks
 * a Caddy binary from the OS and /proc/cpuinfo. It then builds a CaddyConfig, fills
 * processStartInfo, and stores the launch steps in startAction so ReStart can run them again.
 * Whether or not Caddy starts, Start returns a SOCKS5 descriptor built from the gateway config.
 * Stop and ReStart kill the tracked process, and ClearAllProcess kills Caddy instances by image
 * name.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Renci.SshNet;

namespace SuperBrowserShared.Model.NetChannel.Channel {
    public partial class SslChannel : NetChannelBase {
        private static readonly byte[] key = new byte[32];

        private static readonly byte[] iv = new byte[16];

        public static readonly string TAG = "SslChanel";

        private string mCertData;
        private Process mProcess;
        private UriInfo startUri;
        private readonly string mScheme;
        private readonly string mSslIp;
        private readonly string mUserName;
        private readonly string mPassword;
        private int mSslPort;
        private string mIp;
        private int mPort;

        private LocalGatewayConfig mlocalGatewayConfig;

        private ProcessStartInfo processStartInfo;

        private Action startAction;

        public override NetModel Start(string scheme = null, string ip = null, int port = 0,
            string userName = null, string password = null, string baseProxyType = null, bool startSshServer = false) {
            // Setup runs only while processStartInfo is null, meaning the first call, or a call
            // after ClearProcess or a failed setup; other calls go straight to the descriptor.
            if (processStartInfo == null) {
                try {
                    processStartInfo = new ProcessStartInfo();

                    string certfile = null, keyfile = null, keypath = null, certpath = null;

                    // The lambda is declared as null first so that it can call itself on
                    // subdirectories.
                    Func<string, string> findAddl = null;
                    findAddl = (dir) => {
                        foreach (var fileInfo in new DirectoryInfo(dir).GetFiles()) {
                            // Once both files are known, the next file iteration returns the key's
                            // full path, so the remaining files and the subdirectories are not
                            // scanned.
                            if (keyfile != null && certfile != null) {
                                return keypath;
                            }

                            // The first match of each kind wins because of ??=. Matching is on the
                            // case-sensitive end of the full path.
                            if (fileInfo.FullName.EndsWith(".crt")) {
                                certfile = certfile ?? fileInfo.Name;
                                certpath = certpath ?? fileInfo.FullName;
                            } else if (fileInfo.FullName.EndsWith(".key")) {
                                keyfile = keyfile ?? fileInfo.Name;
                                keypath = keypath ?? fileInfo.FullName;
                            }
                        }

                        // A subdirectory that throws, such as one that cannot be read, is logged
                        // and skipped. Results flow back through the captured variables, not
                        // through the return value.
                        foreach (var dirName in Directory.GetDirectories(dir)) {
                            try {
                                findAddl(dirName);
                            } catch (Exception e) {
                                e.StackTrace.TestAndLog(SuperBrowserApp.SuperBrowser.AppService.SslChannelTAG);
                            }
                        }

                        // With no key found, this returns the searched directory. That value is
                        // harmless because TlsData is only set when both files were found.
                        return keypath ?? dir;
                    };
                    // The search root is chosen in this order: the Android storage folder, then
                    // the Windows D: folder or /workspace folder, then the current directory.
                    if (Directory.Exists("/storage/emulated/0/Domainv24")) {
                        keypath = findAddl("/storage/emulated/0/Domainv24/");
                    } else {
                        // Windows is detected by the OS environment variable containing "Windows".
                        bool isWindows = Environment.GetEnvironmentVariable("OS")?.Contains("Windows") == true;
                        if (isWindows) {
                            if (Directory.Exists("D:\\Domainv24")) {
                                keypath = findAddl("D:\\Domainv24\\");
                            } else {
                                keypath = findAddl(Directory.GetCurrentDirectory());
                            }
                        } else {
                            if (Directory.Exists("/workspace/Domainv24")) {
                                keypath = findAddl("/workspace/Domainv24/");
                            } else {
                                keypath = findAddl(Directory.GetCurrentDirectory());
                            }
                        }
                        
                    }

                    string caddypath2 = "./kcptun/caddy_linux_arm";
                    string caddypath3 = "./kcptun/caddy_linux_arm64";
                    string caddypath5 = "./kcptun/caddy_windows_amd64";
                    string caddypath;

                    if (Environment.GetEnvironmentVariable("OS")?.Contains("Windows") == true) {
                        caddypath = caddypath5;
                        processStartInfo.FileName = caddypath;
                    } else {
                        // An ARMv7 CPU with the arm binary present uses that binary, and ARMv8
                        // uses the arm64 one. Anything else runs /system/bin/sh with the Windows
                        // binary path as its argument. If /proc/cpuinfo cannot be read, the
                        // exception reaches the outer catch.
                        if (File.Exists(caddypath2) &&
                            File.ReadLines("/proc/cpuinfo").Any(a => a.Contains("ARMv7"))) {
                            caddypath = caddypath2;
                            processStartInfo.FileName = caddypath;
                        } else if (File.Exists(caddypath3) &&
                                   File.ReadLines("/proc/cpuinfo").Any(a => a.Contains("ARMv8"))) {
                            caddypath = caddypath3;
                            processStartInfo.FileName = caddypath;
                        } else {
                            processStartInfo.FileName = "/system/bin/sh";
                            processStartInfo.Arguments = $" \"{caddypath5}\" ";
                            caddypath = $"{caddypath5}";
                        }
                    }

                    CaddyConfig caddyConfig = new CaddyConfig();
                    caddyConfig.Port = mSslPort;
                    // For example, finding a.crt and a.key gives "tls <full path of a.crt> <full
                    // path of a.key>".
                    if (certfile != null && keyfile != null) {
                        // keypath here holds the key file's full path, and certpath the cert file's.
                        caddyConfig.TlsData = $"tls {certpath} {keypath}";
                    }

                    // When certificate data is present, the ./ssl files replace any discovered
                    // pair in TlsData.
                    if (mCertData != null) {
                        var path = $"./ssl";
                        var certPath = $"{path}/tls.cer";
                        var rootKeyPath = $"{path}/tls.key";

                        try {
                            // Caddy instances that are already running are killed by name before
                            // chmod and launch.
                            ClearAllProcess();

                            {
                                string command = "chmod 777 " + caddypath;
                                Console.WriteLine(command);
                                Process process = new Process();
                                process.StartInfo = new ProcessStartInfo();
                                process.StartInfo.UseShellExecute = false;
                                process.StartInfo.CreateNoWindow = true;
                                process.StartInfo.FileName = SuperBrowserApp.SuperBrowser.AppService.GetCommandShell();
                                process.StartInfo.Arguments = $"\" {command} \"";
                                process.Start();
                                process.WaitForExit();
                            }
                            // On Windows the binary is run once and waited for, before the config
                            // arguments are assigned further down.
                            if (Environment.GetEnvironmentVariable("OS")?.Contains("Windows") == true) {
                                string command2 = $"{caddypath} " + processStartInfo.Arguments;
                                Console.WriteLine(command2);
                                Process process = new Process();
                                process.StartInfo.Arguments = null;
                                process.StartInfo.UseShellExecute = false;
                                process.StartInfo.CreateNoWindow = true;
                                process.StartInfo.FileName = processStartInfo.FileName;
                                process.StartInfo.Arguments = processStartInfo.Arguments;
                                process.Start();
                                process.WaitForExit();
                            }
                        } catch (Exception e) {
                            e.StackTrace.TestAndLog(SuperBrowserApp.SuperBrowser.AppService.SslChannelTAG);
                        }

                        // Existing files are kept. The certificate is written only if missing,
                        // from EncryptAES(mCertData), and the key file is generated only if
                        // missing.
                        if (!File.Exists(certPath)) {
                            File.WriteAllText(certPath,
                                EncryptAES(mCertData));
                        }

                        if (!File.Exists(rootKeyPath)) {
                            CreateCode.CreateSSLCodeAsim(rootKeyPath);
                        }

                        caddyConfig.TlsData = $"tls {certPath} {rootKeyPath}";
                    }

                    caddyConfig.Domain = $"{scheme}://{this.mIp}";
                    caddyConfig.ReverseUpStreamUrl = $"default";
                    caddyConfig.ReverseUpStreamPort = this.mPort;

                    string command3;

                    // On Windows this piped command line is only printed, because the process gets
                    // fixed arguments and receives the JSON through stdin. Elsewhere it becomes
                    // the quoted shell argument, with output going to caddy.log in the background.
                    if (Environment.GetEnvironmentVariable("OS")?.Contains("Windows") == true) {
                        command3 = $"{caddyConfig.GetJsonString()} |  {caddypath} run  -c stdin -p \".\"";
                    } else {
                        command3 = $"{caddyConfig.GetJsonString()} > caddy.log 2>&1 &";
                    }

                    Console.WriteLine(command3);


                    processStartInfo.UseShellExecute = false;
                    processStartInfo.CreateNoWindow = true;
                    // Stdin is redirected on Windows so that the JSON can be written at launch.
                    if (Environment.GetEnvironmentVariable("OS")?.Contains("Windows") == true) {
                        
                        processStartInfo.RedirectStandardInput = true;
                    }

                    if (Environment.GetEnvironmentVariable("OS")?.Contains("Windows") == true) {
                        processStartInfo.Arguments = "run  -c stdin -p \".\"";
                    } else {
                        processStartInfo.Arguments = $"\" {command3} \"";
                    }

                    // The closure captures caddypath and caddyConfig, and ReStart reinvokes it
                    // without repeating the file search or config building.
                    startAction = () => {
                        {
                            string command = "chmod 777 " + caddypath;
                            Console.WriteLine(command);
                            Process process = new Process();
                            process.StartInfo = new ProcessStartInfo();
                            process.StartInfo.UseShellExecute = false;
                            process.StartInfo.CreateNoWindow = true;
                            process.StartInfo.FileName = SuperBrowserApp.SuperBrowser.AppService.GetCommandShell();
                            process.StartInfo.Arguments = $"\" {command} \"";
                            process.Start();
                            process.WaitForExit();
                        }

                        // mProcess is the handle that IsAlive checks and that ClearProcess kills.
                        mProcess = new Process();
                        mProcess.StartInfo = processStartInfo;
                        mProcess.Start();

                        if (Environment.GetEnvironmentVariable("OS")?.Contains("Windows") == true) {
                            // Closing stdin tells Caddy the configuration is complete.
                            mProcess.StandardInput.Write(caddyConfig.GetJsonString());
                            mProcess.StandardInput.Close();
                        }
                    };
                    startAction();
                } catch (Exception e) {
                    e.StackTrace.TestAndLog(TAG);
                    processStartInfo = null;
                }
            }

            // The descriptor comes only from the gateway config, independent of the Caddy settings
            // above.
            var proxyInfo = new ProxyInfo(NetModel.PROTOCOL_BASE_SOFTWARE_TYPE_SOCKS5,
                IPTools.GetLocalIPV4Address(),
                mlocalGatewayConfig.GetForwardedPort(),
                mlocalGatewayConfig.GetForwardedUserName(),
                mlocalGatewayConfig.GetForwardedPassword());
            this.startUri = UriInfo.GetUriInfo(proxyInfo.ToUriString(), proxyInfo.ToUriString());
            return this.startUri.GetAddlNetModel();
        }


        public override void Stop() {
            ClearProcess();
        }

        public override UriInfo GetStartUpUri() {
            return startUri;
        }

        /// <summary>
        /// Alive means setup is done, a process was launched, and that process has not exited.
        /// </summary>
        public override bool IsAlive() {
            return processStartInfo != null && mProcess != null && !mProcess.HasExited;
        }

        /// <summary>
        /// After ClearProcess, the stored startAction relaunches; exceptions are logged.
        /// </summary>
        public override void ReStart() {
            try {
                ClearProcess();

                startAction?.Invoke();
            } catch (Exception e) {
                e.StackTrace.TestAndLog(TAG);
            }
        }

        /// <summary>
        /// On Windows, two image names are killed with taskkill; elsewhere, pkill runs for two
        /// names. Each command is waited for, and errors are logged.
        /// </summary>
        public static void ClearAllProcess() {
            try {
                if (Environment.GetEnvironmentVariable("OS")?.Contains("Windows") == true) {
                    string fileName = "";
                    string fileArguments = "";
                    fileName = SuperBrowserApp.SuperBrowser.AppService.GetCommandShell();
                    fileArguments = "" + "taskkill /f /t /im \"caddy_windows_amd64.exe\"";

                    Process process = new Process();
                    process.StartInfo = new ProcessStartInfo();
                    process.StartInfo.FileName = fileName;
                    process.StartInfo.Arguments = fileArguments;
                    process.Start();
                    process.WaitForExit();
                }

                if (Environment.GetEnvironmentVariable("OS")?.Contains("Windows") == true) {
                    Process process = new Process();
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.FileName = SuperBrowserApp.SuperBrowser.AppService.GetCommandShell();
                    process.StartInfo.Arguments = $"\" {$"taskkill /f /t /im caddy.exe"} \"";
                    process.Start();
                    process.WaitForExit();
                } else {
                    Process process = new Process();
                    process.StartInfo = new ProcessStartInfo();
                    process.StartInfo.FileName = SuperBrowserApp.SuperBrowser.AppService.GetCommandShell();
                    process.StartInfo.Arguments = $" \" pkill caddy_linux_arm \" ";
                    process.Start();
                    process.WaitForExit();

                    process = new Process();
                    process.StartInfo = new ProcessStartInfo();
                    process.StartInfo.FileName = SuperBrowserApp.SuperBrowser.AppService.GetCommandShell();
                    process.StartInfo.Arguments = $" \" pkill caddy_android_arm \" ";
                    process.Start();
                    process.WaitForExit();
                }
            } catch (Exception e) {
                e.StackTrace.TestAndLog(TAG);
            }
        }

        /// <summary>
        /// A Kill failure, such as a process that already exited, is logged. The references are
        /// cleared anyway, so the next Start rebuilds the setup.
        /// </summary>
        private void ClearProcess() {
            try {
                mProcess?.Kill();
            } catch (Exception e) {
                e.StackTrace.TestAndLog(TAG);
            }

            try {
                processStartInfo = null;
                mProcess = null;
            } catch (Exception e) {
                e.StackTrace.TestAndLog(TAG);
            }
        }

        private static string defaultCertData = "309F300D06092A864886F70D0101010500038D003081890281810096A5E2C478F93AAC3A11F3CC24069E0A451C821421BE87829AC6875474220EBAEA0EBB60553BFAE8A8008FE0A6793536292B891EEE025CB381300679FA87208AB3E7D7D04CDAF388533FC21F1480147B9A1F1FF3A0A932AC319763D996DC67A237CB945F280119EF6778400FB8139F2335FC4FD7D1A2C20C5598F03BAAB020111";
    }
}
