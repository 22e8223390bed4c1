/*
 * Runs the updater executable as a separate mono process against a fresh temp folder for each test
 * and checks what it leaves on disk: the update window's download, check and unzip path, its
 * refusal of a bad package, and the swap-and-relaunch mode. Command arguments are the encrypted
 * JSON the updater reads, built by UpdateArg or by hand. One test drives the updater's
 * NamedPipeServer in-process instead, to show its pipe keeps answering past the instance limit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using NoticeShared;
using WinSuperBrowserShared.Model.Updater;
using Xunit;
using Updater = global::FenviDex;

namespace Program.Tests.FenviDex
{
    // Both jobs run FenviDex.exe as its own process (under Mono + Xvfb), on folders made here.
    public class UpdaterTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own folder and nothing is
        /// shared between tests.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "fenvidex_" + Guid.NewGuid().ToString("N"));

        public UpdaterTests() => Directory.CreateDirectory(dir);

        public void Dispose()
        {
            // Any cleanup error is swallowed so it cannot fail an otherwise passing test.
            try { Directory.Delete(dir, true); } catch (Exception) { }
        }

        private Process StartUpdater(string arg)
        {
            // The updater is the assembly that holds LangHelper; CodeBase is a file URI, so
            // LocalPath turns it into a path mono can run.
            var exe = new Uri(typeof(Updater.LangHelper).Assembly.CodeBase).LocalPath;
            // Both the executable path and the argument are quoted so spaces survive; the working
            // directory is the test folder.
            var psi = new ProcessStartInfo("mono", $"\"{exe}\" \"{arg}\"") { UseShellExecute = false, WorkingDirectory = dir };
            // Moves the updater's user data folder under dir/data, which is where FlagPath looks
            // for the ready flag.
            psi.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(dir, "data");
            // Makes mono resolve paths case-insensitively and accept backslash separators.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(psi);
        }

        private int RunUpdater(string arg, int timeoutMs = 60000)
        {
            using (var p = StartUpdater(arg))
            {
                // The process is killed before throwing so a hung updater does not outlive the
                // test.
                if (!p.WaitForExit(timeoutMs)) { p.Kill(); throw new TimeoutException("updater did not exit"); }
                // Zero is the success code the update and swap tests expect.
                return p.ExitCode;
            }
        }

        /// <summary>
        /// The MD5 list and bundle URLs are formed by appending "md5.json" and "Bundle.zip"
        /// directly to server.Url; the JSON is encrypted the same way the updater decrypts its
        /// argument.
        /// </summary>
        private string UpdateArg(string url, string upload) => EncryptionHelpers.EncryptMsg(JsonConvert.SerializeObject(new AppEntity { UpdateMode = Mode.Client, Version = "2.0", Lan = "English", UploadRootPath = upload, Md5FilePath = url + "md5.json", DownloadURL = url + "Bundle.zip" }));

        private string FlagPath => Path.Combine(dir, "data", "SuperBrowser", "Config", "Welbenix.txt");

        // Job 2: the window downloads the MD5 list and Bundle.zip from loopback, checks, unzips, marks the update ready.
        [Fact]
        public void UpdateWindow_DownloadsChecksUnzipsAndMarksReady()
        {
            // Unzip target for the bundle; the updater also writes updater.log here.
            string upload = Path.Combine(dir, "install", "2.0");
            // The server is disposed before the assertions, so everything is checked after the
            // updater has exited.
            using (var server = new UpdateServer("bin/app.txt"))
            {
                Assert.Equal(0, RunUpdater(UpdateArg(server.Url, upload)));
            }

            Assert.Equal("new version", File.ReadAllText(Path.Combine(upload, "bin", "app.txt")));
            var flag = JsonConvert.DeserializeObject<FlagEntity>(File.ReadAllText(FlagPath));
            Assert.True(flag.IsReady);
            Assert.Equal("2.0", flag.Version);
            Assert.Contains("ready 100%", File.ReadAllText(Path.Combine(upload, "updater.log")));
        }

        // A zip that doesn't match the MD5 list: the window stays on checkFileError (asked over its pipe),
        // nothing is unzipped and no ready flag is written.
        [Fact]
        public void UpdateWindow_BadZipMd5_StopsWithCheckFileError()
        {
            string upload = Path.Combine(dir, "install", "2.0");
            // Stays 0 unless a pipe reply was parsed; the loop ends when it reaches
            // checkFileError.
            int status = 0;
            using (var server = new UpdateServer("bin/app.txt", new string('0', 32)))
            using (var p = StartUpdater(UpdateArg(server.Url, upload)))
            {
                try
                {
                    // At most 60 rounds of 500 ms plus each connect's timeout, ending early once
                    // the status is seen or the updater exits.
                    for (int i = 0; i < 60 && status != (int)AppEntity.UploadStatus.checkFileError && !p.HasExited; i++)
                    {
                        Thread.Sleep(500);
                        // Any failure to connect, write, read or parse just leaves the status
                        // unchanged for the next round.
                        try
                        {
                            // The pipe name comes from the updater's own resources, the same name
                            // its window serves on.
                            using (var client = new NamedPipeClientStream(".", Updater.LangHelper.Get(Updater.Res.pipeName), PipeDirection.InOut))
                            {
                                client.Connect(500);
                                // A "state" request wrapped by CompletedData; the reply's Message
                                // is JSON with a Status field.
                                byte[] req = Encoding.UTF8.GetBytes(new Updater.CompletedData(1, null, "state", "t").GetCompleteData());
                                client.Write(req, 0, req.Length);
                                byte[] buf = new byte[512];
                                int n = client.Read(buf, 0, buf.Length);
                                status = (int)Newtonsoft.Json.Linq.JObject.Parse(new Updater.CompletedData(Encoding.UTF8.GetString(buf, 0, n)).Message)["Status"];
                            }
                        }
                        catch (Exception) { }
                    }
                }
                finally
                {
                    // The window stays open on this error, so it is killed here.
                    if (!p.HasExited) p.Kill();
                }
            }
            Assert.Equal((int)AppEntity.UploadStatus.checkFileError, status);
            Assert.False(File.Exists(Path.Combine(upload, "bin", "app.txt")));
            Assert.False(File.Exists(FlagPath));
        }

        // The window's pipe answers every request, however many connections came before: each one's pipe
        // instance is let go, so the count of instances never reaches the pipe's limit (254).
        [Fact]
        public void Pipe_AnswersMoreConnectionsThanItsInstanceLimit()
        {
            // A unique name keeps this server apart from any other updater pipe on the machine.
            string name = "fvx_" + Guid.NewGuid().ToString("N");
            // The handler echoes each message with a "re:" prefix, which the loop checks.
            var server = new Updater.NamedPipeServer(name, msg => "re:" + msg);
            server.AsyncStartPipeServer();
            try
            {
                // 300 sequential connections, more than the 254 instances the pipe allows.
                for (int i = 0; i < 300; i++)
                    using (var client = new NamedPipeClientStream(".", name, PipeDirection.InOut))
                    {
                        client.Connect(5000);
                        byte[] req = Encoding.UTF8.GetBytes(new Updater.CompletedData(1, null, "state", "t").GetCompleteData());
                        client.Write(req, 0, req.Length);
                        byte[] buf = new byte[512];
                        int n = 0;
                        // The read runs on a task with a 5-second wait so a missing reply fails
                        // the test instead of hanging it.
                        Assert.True(Task.Run(() => n = client.Read(buf, 0, buf.Length)).Wait(5000));
                        Assert.Equal("re:state", new Updater.CompletedData(Encoding.UTF8.GetString(buf, 0, n)).Message);
                    }
            }
            finally
            {
                // The stop's own message may meet its pipe already let go (the window closing catches it too).
                try { server.StopPipeServer(); } catch (IOException) { }
            }
        }

        // Job 1: the prefixed argument kills the listed process, swaps the install folder with its version sibling
        // and starts the program from the swapped folder; it must not go on into the update window.
        [Fact]
        public void SwapMode_KillsSwapsAndRelaunches()
        {
            // "App" is the live install; "3.0" is its sibling named by the new version.
            string install = Path.Combine(dir, "install"), current = Path.Combine(install, "App"), newest = Path.Combine(install, "3.0");
            Directory.CreateDirectory(current);
            Directory.CreateDirectory(newest);
            File.WriteAllText(Path.Combine(current, "old.txt"), "old");
            string marker = Path.Combine(dir, "marker");
            // The script writes its arguments to marker, which shows both that it was started and
            // with what command line.
            File.WriteAllText(Path.Combine(newest, "app.sh"), $"#!/bin/sh\necho \"started $@\" > '{marker}'\n");
            // Without the execute bit the updater could not start the script.
            Process.Start("chmod", $"+x \"{Path.Combine(newest, "app.sh")}\"").WaitForExit();

            // a process of our own under a name no other process has
            string victimName = "fvx" + Guid.NewGuid().ToString("N").Substring(0, 10);
            string victimPath = Path.Combine(dir, victimName);
            // A copy of /bin/sleep under a random name, so killing by name reaches only this
            // process.
            File.Copy("/bin/sleep", victimPath);
            Process.Start("chmod", $"+x \"{victimPath}\"").WaitForExit();
            // Sleeps 120 seconds, long enough to still be alive when the updater runs.
            var victim = Process.Start(new ProcessStartInfo(victimPath, "120") { UseShellExecute = false });

            try
            {
                // KillProcesList and appName are spelled as the updater's JSON fields are.
                var v1 = new { Version = "3.0", BaseDirectory = current, appName = "app.sh", Cmdline = "--after-update", KillProcesList = new[] { victimName } };
                // The resource prefix selects swap mode; the encrypted JSON follows it directly.
                string arg = Updater.LangHelper.Get(Updater.Res.updateModeStart) + EncryptionHelpers.EncryptMsg(JsonConvert.SerializeObject(v1));
                Assert.Equal(0, RunUpdater(arg, 30000));

                Assert.True(victim.WaitForExit(5000));
                // The version folder is gone and no suffixed backup of the old install remains.
                Assert.False(Directory.Exists(newest));
                Assert.False(Directory.Exists(current + Updater.LangHelper.Get(Updater.Res.suffix)));
                Assert.True(File.Exists(Path.Combine(current, "app.sh")));
                // old.txt gone and app.sh present show the old content was replaced, not merged.
                Assert.False(File.Exists(Path.Combine(current, "old.txt")));
                // The relaunched script runs on its own, so the marker is polled for up to 5
                // seconds.
                for (int i = 0; i < 50 && !File.Exists(marker); i++) Thread.Sleep(100);
                Assert.Equal("started --after-update", File.ReadAllText(marker).Trim());
            }
            finally
            {
                // Kills the sleeper if the updater failed to.
                if (!victim.HasExited) victim.Kill();
            }
        }
    }
}
