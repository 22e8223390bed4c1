/*
 * Acts as an updater entry point that reads one encrypted JSON argument and takes one of two
 * routes. If the argument starts with the localized update-mode prefix, it stops the listed
 * processes, swaps the versioned sibling folder into the application folder and relaunches the
 * app. Otherwise it sets up localization and logging from the decoded AppEntity, checks it with
 * UpdateModel.CheckData and shows UpdatingViewForm. IsUnderDirectory guards both the folder swap
 * and the launch path. Any exception ends the run without a message.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json;
using NoticeShared;
using WinSuperBrowserShared.Model.Updater;

namespace FenviDex
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Every path through the body ends in break, so the loop runs only once and break
            // works as an early exit from any step.
            while (true)
            {
                try
                {
                    SaveRunTime.Start();
                    SaveRunTime.Log("Updater Start." + (args == null ? "" : string.Join(" ", args)));
                    // This must run before any window is created; with CatchException, UI-thread
                    // exceptions go to Application_ThreadException instead of closing the process.
                    Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);

                    //捕获主线程异常：UI线程
                    Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
                    //捕获子线程异常，并且标识是否是UI线程异常
                    AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
                    //包括：语言国际化标识、升级模式（强制升级，自由升级）、升级包MD5、升级包下载地址、升级包下载服务器IP
                    Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
                    Application.EnableVisualStyles();   //启用Application类对XP主题的支持

                    // Without arguments there is nothing to update, so the updater exits at once.
                    if (args == null || args.Length == 0)
                    {
                        break;
                    }

                    if (args[0].StartsWith(LangHelper.Get(Res.updateModeStart)))
                    {
                        // Only the text after the first three characters is decrypted and parsed
                        // as AppEntity_V1.
                        AppEntity_V1 appv1 = JsonConvert.DeserializeObject<AppEntity_V1>(EncryptionHelpers.DecryptMsg(args[0].Substring(3)));
                        // The listed processes are stopped before the folder moves, because
                        // Windows cannot rename a folder while files inside it are in use.
                        UpdateModel.KillProcess(appv1.KillProcesList);

                        DirectoryInfo current = new DirectoryInfo(appv1.BaseDirectory);
                        if (current.Exists)
                        {
                            string parentDir = current.Parent.FullName;
                            // The new version sits in a sibling folder named after Version:
                            // BaseDirectory C:\apps\cur with Version 2.1 gives C:\apps\2.1.
                            DirectoryInfo newest = new DirectoryInfo(Path.Combine(parentDir, appv1.Version));
                            // The containment check rejects a Version such as ..\x that would
                            // resolve outside the parent folder.
                            if (newest.Exists && IsUnderDirectory(parentDir, newest.FullName))
                            {
                                try
                                {
                                    // The backup name is the current folder name plus a localized
                                    // suffix, in the same parent folder.
                                    string oldName = Path.Combine(parentDir, current.Name + LangHelper.Get(Res.suffix));

                                    string curr = Path.Combine(parentDir, current.Name);
                                    string news = Path.Combine(parentDir, newest.Name);

                                    //交换文件夹
                                    Directory.Move(curr, oldName);
                                    // If the new folder cannot be moved into place, the backup is
                                    // renamed back, so the application folder is restored.
                                    try
                                    {
                                        Directory.Move(news, curr);
                                        try
                                        {
                                            // Deleting the backup is best effort; a leftover
                                            // backup folder does not undo the swap.
                                            Directory.Delete(oldName, true);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    catch
                                    {
                                        Directory.Move(oldName, curr);
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }

                        // The app is relaunched from BaseDirectory whether or not the swap
                        // happened. An appName with .. or an absolute path fails the check, and
                        // then nothing is started.
                        string appPath = Path.Combine(appv1.BaseDirectory, appv1.appName);
                        if (IsUnderDirectory(appv1.BaseDirectory, appPath))
                        {
                            ProcessStartInfo psi = new ProcessStartInfo();
                            psi.FileName = appPath;
                            psi.Arguments = appv1.Cmdline;
                            Process.Start(psi);
                        }
                        // This route never shows the updating window.
                        break;
                    }


                    string msg = EncryptionHelpers.DecryptMsg(args[0]);
                    AppEntity s = JsonConvert.DeserializeObject<AppEntity>(msg);

                    // The language comes from the decrypted message, and the localizer is
                    // initialised only when its config folder exists.
                    Localization.LocalizerManager.Instance.CurrentLanguage = s.Lan;
                    if (Directory.Exists(Localization.LocalizerManager.Instance.ConfigFolder)) Localization.LocalizerManager.Instance.Init();

                    // From here on, log output goes under UploadRootPath, so the earlier start
                    // entry went to the previous log path.
                    SaveRunTime.LogPath = Path.Combine(s.UploadRootPath, SaveRunTime.LogPath);
                    SaveRunTime.Log("Updater Start." + msg);

                    // If the data is invalid, the run ends without showing any window.
                    if (!UpdateModel.CheckData(s))
                    {
                        break;
                    }

                    UpdatingViewForm form = new UpdatingViewForm();

                    // Application.Run blocks until the form closes, and then the loop breaks.
                    Application.Run(form);                  //启动窗口
                }
                catch (Exception)
                {
                }
                break;
            }
        }
        private static bool IsUnderDirectory(string baseDir, string path)
        {
            // A separator is appended after trimming, so C:\app does not match C:\app2\x. The base
            // folder itself also fails, since C:\app lacks the trailing separator. The comparison
            // ignores case.
            string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 处理UI线程异常
        /// </summary>
        static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
        }

        /// <summary>
        /// 处理非UI线程异常
        /// </summary>
        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
        }

        /// <summary>
        /// Carries the update-mode payload; Json.NET fills the properties and the public
        /// KillProcesList field by name.
        /// </summary>
        [Serializable]
        public class AppEntity_V1
        {
            /// <summary>
            /// The value stays true when the JSON leaves the field out.
            /// </summary>
            public bool forceUpgrade { get; set; } = true;

            public Mode UpdateMode { get; set; }

            public string Md5FilePath { get; set; }

            public string DownloadURL { get; set; }

            public string UploadRootPath { get; set; }

            public string UpgradeFile { get; set; }

            public string Version { get; set; }

            public string ChangeLog { get; set; }

            public int Status { get; set; }

            public string Cmdline { get; set; }

            public string BaseDirectory { get; set; }

            public string appName { get; set; }

            public List<string> KillProcesList;

            /// <summary>
            /// Error states have negative values and the other states non-negative ones, and
            /// getInfo is 9 rather than coming after ready.
            /// </summary>
            public enum UploadStatus
            {
                getInfo = 9,
                downloading = 0,
                downloadError = -1,
                downloaded = 1,
                checkFile = 2,
                checkFileError = -2,
                ready = 3,
                cannotWrite = -3
            }
        }
    }
}
