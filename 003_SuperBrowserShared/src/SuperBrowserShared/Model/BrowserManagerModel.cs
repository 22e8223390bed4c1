/*
 * Tracks the browser processes this app launches and drives their whole lifecycle: opening,
 * reattaching, closing one or all of them, and clearing their user data. The profile registry and
 * the open, wait and closing queues are static lists, each locked on itself, and readers copy them
 * to an array before iterating. A static constructor starts a 5-second poll that restores or
 * resets saved browser states, and Init must run at startup to archive logs, prune old files and
 * initialize the dependent managers. OpenWebBrowser registers a profile, adds its closing-queue
 * key and admits it to the wait queue, and the launch task's finally block unwinds each of these
 * when the process ends. SendMessageToClient tries a browser's injected socket first and otherwise
 * falls back to its window handle.
 */
using Fleck;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperBrowser.Model;
using SuperBrowserCommonShared;
using SuperBrowserCommonShared.Browser;
using SuperBrowserCommonShared.Helpers;
using static SuperBrowserCommonShared.Helpers.TaskHelpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Titanium.Web.Proxy;

namespace SuperBrowserShared.Model
{
    // 与浏览器管理相关操作
    public class BrowserManagerModel
    {
        static private bool sIsCloseAllWebBrowser;
        /// <summary>
        /// Observers told about open progress, restarts and activation. AddBrowserObserver keeps
        /// each observer in the list at most once.
        /// </summary>
        static private readonly List<IBrowserObserver> sBrowserObserverList;
        /// <summary>
        /// Internal observer called directly by the launch cleanup and by the batch clear. Every
        /// handler of its class is empty.
        /// </summary>
        static private readonly IBrowserObserver sInteriorBrowserObserver;
        /// <summary>
        /// Registry of profiles that OpenWebBrowser has launched, or that the poll has reattached
        /// through CreateDataProvider. Every read and write locks the list itself.
        /// </summary>
        static private readonly List<BrowserProgress.BrowserProfile> sBrowserProfileList;
        static private readonly IUserObserver sLoginObserver;
        /// <summary>
        /// Profiles with an open request in progress. OpenWebBrowser looks here for a pending entry
        /// with the same BrowserId and Duplicate, and RemoveBrowserProfile drops matching entries
        /// once the browser exits.
        /// </summary>
        static private readonly List<BrowserProgress.BrowserProfile> openBrowserQueue;
        /// <summary>
        /// Profiles admitted to start. PreBrowserWaitQueue caps limited profiles and keeps one
        /// entry per BrowserId and Duplicate, and PostBrowserWaitQueue removes them by that pair.
        /// </summary>
        static private readonly List<BrowserProgress.BrowserProfile> waitBrowserQueue;
        /// <summary>
        /// Keys of the form BrowserId_Duplicate, for example "42_0", for browsers opened but not
        /// yet cleaned up. WaitCloseingBrowserQueue polls this list.
        /// </summary>
        static private readonly List<string> closeingBrowserQueue;
        static private bool avo;
        /// <summary>
        /// Cached text of the user script file. Null means it has not been read yet, or that
        /// SetUserScript cleared it, so the next GetUserScript reads the file again.
        /// </summary>
        static private string userScript;

        /// <summary>
        /// When true, the background cleanup started by Init also closes browsers left in the
        /// opening state.
        /// </summary>
        public static bool IsExtUrlGarlaTra { get; set; } = true;

        /// <summary>
        /// A static constructor runs before the first use of any member, so touching the class at
        /// all starts the reattach poll below.
        /// </summary>
        static BrowserManagerModel()
        {
            closeingBrowserQueue = new List<string>();
            openBrowserQueue = new List<BrowserProgress.BrowserProfile>();
            waitBrowserQueue = new List<BrowserProgress.BrowserProfile>();
            sBrowserObserverList = new List<IBrowserObserver>();
            sInteriorBrowserObserver = new InteriorBrowserObserver();
            sBrowserProfileList = new List<BrowserProgress.BrowserProfile>();
            sIsCloseAllWebBrowser = false;
            sLoginObserver = new LoginObserver();
            avo = false;
            userScript = null;

            // Background poll that repeats every 5000 ms. When ProfileManageModel.ShouldReattachBrowsers() is true,
            // it restores the browser states reported by BrowserManageProgressModel.GetSavedStates() into
            // this process. Otherwise it closes browsers that are still marked as opening.
            TaskHelpers.RunLoop(() =>
            {
                if (ProfileManageModel.ShouldReattachBrowsers())
                {
                    // The saved states are a JSON array of objects with state, start_time, pid,
                    // browserId, start_info and duplicate fields. An empty string skips this pass
                    // and returns 5000, so the next check comes 5 seconds later.
                    string array = BrowserManageProgressModel.GetSavedStates();
                    if (string.IsNullOrEmpty(array))
                    {
                        return 5000;
                    }

                    // The foreach casts each array element to JObject, so every element must be an
                    // object.
                    JArray jArray = (JArray)JsonConvert.DeserializeObject(array);
                    foreach (JObject item in jArray)
                    {
                        int state = item["state"].ToInt();
                        long startTime = item["start_time"].ToLong();
                        int pid = item["pid"].ToInt();
                        object browserId = item["browserId"];
                        object start_info = item["start_info"];
                        int duplicate = item["duplicate"].ToInt();
                        // start_info is deserialized into StarBrowseInfo, which supplies the
                        // executable path checked below. The raw JObject is also kept so the core
                        // version can be read from it.
                        StarBrowseInfo starBrowseInfo = null;
                        if (start_info != null)
                        {
                            starBrowseInfo = JsonConvert.DeserializeObject<StarBrowseInfo>(start_info.ToString());
                        }

                        // The core type is the integer at
                        // start_info.globalSetting.browserCoreVersion, cast to CoreType. It is the
                        // same key OpenWebBrowser writes before launching.
                        CoreType coreType = (CoreType)(start_info as JObject)["globalSetting"]["browserCoreVersion"].ToInt();
                        // A running entry (state 1) with no pid, no browser id, a missing
                        // executable or an exited process cannot be reattached. Its status is
                        // reset instead.
                        if (state == 1 && (pid <= 0 || browserId == null || !File.Exists(starBrowseInfo.AppExePath) || !Process.GetProcesses().Any(it => it.Id == pid)))
                        {
                            BrowserManageProgressModel.OpenBrowserChangeStatus(browserId.ToStr(), duplicate);
                        }
                        else if (state == 1)
                        {
                            // A running entry whose process is still alive is adopted. A fresh
                            // provider and profile are built from the saved start info, and the
                            // saved start time is carried over onto the profile.
                            IBrowserDataProvider browserDataProvider = CreateDataProvider(browserId, REBundle.BrowserRunType, starBrowseInfo, coreType, duplicate);
                            BrowserProgress.BrowserProfile browserProfile = browserDataProvider.Profile;
                            browserProfile.StartTime = startTime;
                            if (pid == 0)
                            {
                                browserDataProvider.Profile.SetProcessIdAndHandle(0, (IntPtr)0);
                                browserDataProvider.Profile.Status = (short)BrowserProgress.BrowserStatus.CloseFail;
                                browserDataProvider.Profile.CloseExitState = 2;
                                BrowserManageProgressModel.closeBrowser(browserDataProvider.Profile, 0);
                            }
                            else
                            {
                                // The existing process is attached by its pid instead of being
                                // launched again. The profile is marked Success, Start is called
                                // on the progress object, and a browser-info request message is
                                // sent to the client.
                                BrowserProgress browserProgress = CreateBrowserProgress(browserDataProvider);
                                browserProgress.SetProcess(Process.GetProcessById(pid));
                                browserProfile.Status = (short)BrowserProgress.BrowserStatus.Success;
                                browserProgress.Start();
                                SendMessageToClient(browserDataProvider, CefProcessMsgModel.CreateRequestBrowserInfoMsg());
                            }
                        }
                        else if (state == 0)
                        {
                            // An entry in state 0 is not reattached. Only its open status is
                            // changed, the same as an unusable running entry.
                            BrowserManageProgressModel.OpenBrowserChangeStatus(browserId.ToStr(), duplicate);
                        }
                    }

                    // Called once per pass after every saved entry is handled, whether or not
                    // anything was reattached.
                    BrowserManageProgressModel.VPNUsageCountRefresh();
                }
                else
                {
                    BrowserManageProgressModel.CloseOpeningBorwser();
                }

                return 5000;
            }, 5000, "", true);
        }

        // 创建一个空的DataProvider
        static private IBrowserDataProvider CreateEmptyDataProvider(object browserId, int runType, object starInfo)
        {
            // Builds a provider through REBundle from the id, run type and start info, with the
            // current screen working area and browser type IE. CreateDataProvider then gives it a
            // profile.
            REBundle rEBundle = new REBundle();
            rEBundle.SetBrowserId(browserId);
            rEBundle.RunType = runType;
            rEBundle.SetStarInfo(starInfo);
            rEBundle.WorkingArea = WinformHelpers.GetWorkingArea();
            rEBundle.BrowserType = (int)BrowserTypeEnum.IE;
            Cef_DataProvider dataProvider = rEBundle.CreateDataProvider();
            return dataProvider;
        }

        // 创建一个DataProvider和Profile
        static private IBrowserDataProvider CreateDataProvider(object browserId, int runType, object starInfo, CoreType coreType, int duplicate)
        {
            // Pairs a new empty provider with a new profile built from the same arguments. The
            // profile's initial status is saved as PreviewStatus and Status is set to 0, so every
            // profile made here starts at status 0.
            IBrowserDataProvider browserDataProvider = CreateEmptyDataProvider(browserId, runType, starInfo);
            BrowserProgress.BrowserProfile profile = new BrowserProgress.BrowserProfile(browserId, runType, starInfo, coreType, duplicate);
            browserDataProvider.Profile = profile;
            browserDataProvider.Profile.PreviewStatus = browserDataProvider.Profile.Status;
            browserDataProvider.Profile.Status = 0;


            return browserDataProvider;
        }

        // 创建BrowserProgress
        static private BrowserProgress CreateBrowserProgress(object dataProvider)
        {
            // Stamps the profile with the calling thread's managed id and wires exit, output and
            // start listeners built by BrowserClassifyUtil for this provider. The caller then
            // opens or attaches the process.
            IBrowserDataProvider browserDataProvider = (IBrowserDataProvider)dataProvider;
            browserDataProvider.Profile.ThreadId = Thread.CurrentThread.ManagedThreadId;
            BrowserProgress browserProgress = new BrowserProgress();
            browserProgress.SetProcessExitedListener(BrowserClassifyUtil.CreateExitedListener(dataProvider));
            browserProgress.SetProcessOutputListener(BrowserClassifyUtil.CreateOutputListener(dataProvider));
            browserProgress.SetProcessStartedListener(BrowserClassifyUtil.CreateStartedListener(dataProvider));
            return browserProgress;
        }

        // 遍历所有进程profile
        public static void EachProgressProfile(Action<BrowserProgress.BrowserProfile> action)
        {
            // Runs the action on a snapshot taken under the lock. The action itself runs without
            // the lock, so it may add or remove registry entries without disturbing this loop.
            BrowserProgress.BrowserProfile[] list = null;
            lock (sBrowserProfileList)
            {
                list = sBrowserProfileList.ToArray();
            }
            foreach (var item in list)
            {
                action(item);
            }
        }

        /// <summary>
        /// Counts registered browsers that are not closing duplicates. For example, three
        /// registered profiles with one marked CloseDuplicateSign give 2. OpenWebBrowser compares
        /// this count with its limits.
        /// </summary>
        public static int GetBrowserCount()
        {
            IBrowserDataProvider[] list = null;
            lock (sBrowserProfileList)
            {
                // Profiles are mapped to their providers under the lock, and the counting happens
                // outside it.
                list = ((from it in sBrowserProfileList
                         select (IBrowserDataProvider)it.DataProvider).ToArray());
            }

            int browserCount = 0;
            IBrowserDataProvider[] array = list;
            foreach (IBrowserDataProvider browserDataProvider in array)
            {
                BrowserProgress.BrowserProfile profile = browserDataProvider.Profile;
                if (profile != null && !profile.CloseDuplicateSign)
                {
                    browserCount++;
                }
            }

            return browserCount;
        }

        // 浏览器已退出：移出登记（及打开队列）
        public static void RemoveBrowserProfile(BrowserProgress.BrowserProfile profile)
        {
            // The registry entry is removed by reference, so only this exact profile object leaves
            // the list.
            lock (sBrowserProfileList)
            {
                sBrowserProfileList.Remove(profile);
            }

            lock (openBrowserQueue)
            {
                // Open-queue entries are matched by BrowserId and Duplicate rather than by
                // reference, because OpenWebBrowser queues a different profile object from the one
                // it registers.
                openBrowserQueue.RemoveAll(it => it.BrowserId == profile.BrowserId && it.Duplicate == profile.Duplicate);
            }
        }

        // 获取用户脚本
        public static string GetUserScript()
        {
            // The script file is read once and cached. Path.Combine with a single argument returns
            // that path as given.
            if (userScript == null)
            {
                userScript = FileHelpers.ReadAllText(Path.Combine(SuperBrowserAppInfo.UserScriptPath));
            }

            return userScript;
        }

        // 设置用户脚本
        public static void SetUserScript()
        {
            // Clearing the cache makes the next GetUserScript call read the file from disk again.
            // No script text is passed in.
            userScript = null;
        }

        // 初始化
        public static void Init()
        {
            // Startup sequence: archive the window log, start background cleanup, set the
            // language, choose between closing and reattaching left-over browsers, then initialize
            // the other managers in the order below. The archive file name is built from the
            // current time in milliseconds, so each start writes a new archive entry.
            string text = ProgressManager.CreateDataFileName($"{TimeHelpers.CurrentTimeMillis()}");
            // When the isDeleteWindowLog setting equals 1, the current window log is moved into
            // the archive. Otherwise it is copied and stays in place.
            if (SettingManageModel.Internal_GetSetting(null, "isDeleteWindowLog", 0).ToInt() == 1 && File.Exists(ProgressManager.WindowLogPath))
            {
                File.Move(ProgressManager.WindowLogPath, Path.Combine(SuperBrowserAppInfo.WindowLogArchivePath, text));
            }
            else if (File.Exists(ProgressManager.WindowLogPath))
            {
                File.Copy(ProgressManager.WindowLogPath, Path.Combine(SuperBrowserAppInfo.WindowLogArchivePath, text));
            }

            // Collects paths for DelteUserDataDir: dump files last accessed more than a day ago,
            // and crash subfolders with no dump accessed within the last day, including subfolders
            // with no dumps at all.
            List<string> list = new List<string>();
            Action<string> action = delegate (string path)
            {
                bool hasRecentDump = false;
                string[] files = Directory.GetFiles(path, "*.dmp");
                foreach (string dumpFile in files)
                {
                    FileInfo fileInfo = new FileInfo(dumpFile);
                    // A dump is old when its last access time is more than one day before now. Any
                    // newer dump marks its folder as recent, so that folder is not queued.
                    if (fileInfo.LastAccessTime < DateTime.Now.AddDays(-1.0))
                    {
                        list.Add(fileInfo.FullName);
                    }
                    else
                    {
                        hasRecentDump = true;
                    }
                }

                // The crash root is scanned for dumps like any subfolder, but the root itself is
                // never queued for deletion.
                if (!hasRecentDump && path != SuperBrowserAppInfo.CrashInfoPath)
                {
                    list.Add(path);
                }
            };
            // Subfolders are scanned first and then the root, synchronously on the calling thread.
            // Only the deletions happen later in the background.
            Directory.EnumerateDirectories(SuperBrowserAppInfo.CrashInfoPath, "*", SearchOption.TopDirectoryOnly).ForEach(action);
            action(SuperBrowserAppInfo.CrashInfoPath);
            // The cleanup runs on TaskHelpers.Factory, so Init continues without waiting for it.
            // Failures inside are only logged.
            TaskHelpers.Factory.StartNew(delegate
            {
                // Each archived log is charged its own length plus 100 MiB (104857600 bytes)
                // against a 1 GiB cap (1073741824 bytes).
                long perFileBytes = 104857600L;
                long capBytes = 1073741824L;
                try
                {
                    // Sorted newest first by creation time, so the files kept are the latest
                    // ones and the ones past the cap are the oldest.
                    List<FileInfo> archivedLogs = new DirectoryInfo(SuperBrowserAppInfo.WindowLogArchivePath).GetFiles().OrderByDescending((FileInfo it) => it.CreationTime).ToList();
                    List<Task> cleanupTasks = new List<Task>();
                    long totalBytes = 0L;
                    foreach (FileInfo item in archivedLogs)
                    {
                        // Example: with twelve 50 MiB logs, each file adds 150 MiB. The newest six
                        // reach 900 MiB and the seventh reaches 1050 MiB. Because the total only
                        // grows, the seventh and every older file after it are deleted.
                        totalBytes = totalBytes + item.Length + perFileBytes;
                        if (totalBytes > capBytes)
                        {
                            // Each deletion runs as its own task and receives the path as the task
                            // state argument, so the loop variable is not captured.
                            cleanupTasks.Add(Task.Factory.StartNew(delegate (object f)
                            {
                                FileHelpers.DeleteFile((string)f);
                            }, item.FullName));
                        }
                    }

                    // The close of opening browsers depends on IsExtUrlGarlaTra and runs alongside
                    // the deletions rather than after them.
                    cleanupTasks.Add(Task.Factory.StartNew(delegate ()
                    {
                        if (IsExtUrlGarlaTra)
                        {
                            BrowserManageProgressModel.CloseOpeningBorwser();
                        }
                    }));
                    // DelteUserDataDir receives an array copy of the crash list built above.
                    cleanupTasks.Add(Task.Factory.StartNew(delegate
                    {
                        DelteUserDataDir(list.ToArray());
                    }));
                    // 清理任务超时
                    Task.WaitAll(cleanupTasks.ToArray(), 30000);
                }
                catch (Exception ex)
                {
                    // Catches failures from listing the archive folder and from Task.WaitAll,
                    // which throws when a waited task has faulted. The message is logged to file
                    // and screen, and Init itself carries on.
                    LogHelpers.Exception(LogType.File | LogType.Screen).Source("TaskManageModel::Init").Message("清理文件失败 " + ex.Message).LogFile(REBundle.GetAssemblyName())
                        .Print();
                }
            });
            LangeageManageModel.SetLanguage(SettingManageModel.GetSetting(null, "userLangeage", 0));
            RegistryHelpers.awb();
            // Closes browsers left in the opening state when ShouldReattachBrowsers() is false, which matches what
            // the poll in the static constructor does. Otherwise restart mode 2 is set so the poll
            // can reattach them.
            if (!ProfileManageModel.ShouldReattachBrowsers())
            {
                BrowserManageProgressModel.CloseOpeningBorwser();
            }
            else
            {
                BrowserManageProgressModel.SetRestart(2);
            }

            BrowserManageProgressModel.awd();
            SharedGlobalSetting.awe();
            ServiceManager.ResetMethod();
            ProfileManageModel.Init();
            DBManageModel.Init();
            LoginSessionManageModel.Init();
            SQLiteManageModel.awy();
            CefBootstrap.Init();
            // From here on, garbage collection runs in Batch latency mode for the whole process.
            GCLatencyMode latencyMode = GCSettings.LatencyMode;
            GCSettings.LatencyMode = GCLatencyMode.Batch;
            TaskHelpers.RunSync($"expiredHandle", () => null);
            TaskHelpers.RunSync($"syncCrash", () => null);
            TaskHelpers.RunSync($"syncAppExit", () => null);
            TaskHelpers.RunSync($"installApp", () => null);
            TaskHelpers.RunSync($"shareData", () => null);
            TaskHelpers.RunSync($"validBrowserStatus", () => null);
            TaskHelpers.RunSync($"sendWhscoreUsageDetail", () => null);
            // The domain and extension white events are set only after all the managers above are
            // initialized.
            DomainWhiteEvent.DoSet();
            ExtBrowseWhiteEvent.DoSet();
        }

        /// <summary>
        /// An observer already in the list is ignored, so each observer is called once per
        /// notification.
        /// </summary>
        public static void AddBrowserObserver(IBrowserObserver browserObserver)
        {
            if (!sBrowserObserverList.Contains(browserObserver))
            {
                sBrowserObserverList.Add(browserObserver);
            }
        }

        /// <summary>
        /// Removing an observer that is not in the list does nothing.
        /// </summary>
        public static void RemoveBrowserObserver(IBrowserObserver browserObserver)
        {
            if (sBrowserObserverList.Contains(browserObserver))
            {
                sBrowserObserverList.Remove(browserObserver);
            }
        }

        // 根据浏览器标识查找调试端口
        public static int FindBrowserDebuggPortById(string browserId, int duplicate)
        {
            // Returns 0 when no profile matches the id and duplicate. Otherwise the port comes
            // from the provider's DebugInfo.
            BrowserProgress.BrowserProfile browserProfile = FindBrowserProfile(browserId, duplicate);
            if (browserProfile == null)
            {
                return 0;
            }

            IBrowserDataProvider dataProvide = browserProfile.DataProvider;
            return dataProvide.DebugInfo.DebuggingPort;
        }

        /// <summary>
        /// Returns each registered BrowserId once, even when several duplicates of it are open. The
        /// order comes from the HashSet and is not guaranteed.
        /// </summary>
        public static List<string> GetAllBorwserIds()
        {
            BrowserProgress.BrowserProfile[] array = null;
            lock (sBrowserProfileList)
            {
                array = sBrowserProfileList.ToArray();
            }

            HashSet<string> hashSet = new HashSet<string>();
            BrowserProgress.BrowserProfile[] profiles = array;
            foreach (BrowserProgress.BrowserProfile browserProfile in profiles)
            {
                hashSet.Add(browserProfile.BrowserId);
            }

            return hashSet.ToList();
        }

        // 根据浏览器标识查找浏览器窗口
        public static IntPtr FindBrowserWinHandleById(string browserId, int duplicate = -1)
        {
            // With the default duplicate of -1, the first registered profile of the id is used.
            // IntPtr.Zero means no profile matched.
            BrowserProgress.BrowserProfile browserProfile = FindBrowserProfile(browserId, duplicate);
            if (browserProfile == null)
            {
                return IntPtr.Zero;
            }

            return browserProfile.CefExt_ProcessCdefHandle;
        }

        // 根据浏览器标识获取数据驱动
        public static IBrowserDataProvider FindBrowserDataProvider(string browserId, int duplicate = -1)
        {
            // Returns null when no profile matches. A duplicate of -1 accepts any duplicate of the
            // id.
            BrowserProgress.BrowserProfile browserProfile = FindBrowserProfile(browserId, duplicate);
            if (browserProfile != null)
            {
                return browserProfile.DataProvider;
            }

            return null;
        }

        // 根据浏览器标识查找简要
        public static BrowserProgress.BrowserProfile FindBrowserProfile(string browserId, int duplicate)
        {
            // Scans a snapshot in insertion order and returns the first profile with an equal
            // BrowserId and a matching Duplicate, where -1 matches any Duplicate. Example: with
            // ("7",0) and ("7",1) registered, ("7",-1) returns the first profile and ("7",1)
            // returns the second.
            BrowserProgress.BrowserProfile[] array = null;
            lock (sBrowserProfileList)
            {
                array = sBrowserProfileList.ToArray();
            }

            BrowserProgress.BrowserProfile[] profiles = array;
            foreach (BrowserProgress.BrowserProfile browserProfile in profiles)
            {
                if (!(browserProfile.BrowserId != browserId) && (duplicate == -1 || browserProfile.Duplicate == duplicate))
                {
                    return browserProfile;
                }
            }

            return null;
        }

        // 查找简要
        static private BrowserProgress FindBrowserProcess(object dataProvider)
        {
            // Looks up the provider's own id and duplicate in the registry and returns that
            // profile's Process. It returns null once the profile has been removed.
            IBrowserDataProvider browserDataProvider = (IBrowserDataProvider)dataProvider;
            return FindBrowserProfile(browserDataProvider.Profile.BrowserId, browserDataProvider.Profile.Duplicate)?.Process;
        }

        // 等待浏览器超时退出
        static private void WaitAndClearBrowserOpenTaskExit()
        {
            // 等待浏览器超时退出
            BrowserProgress.BrowserProfile[] list = null;
            // The open-queue snapshot is taken once, so profiles queued after this point are never
            // waited for.
            lock (openBrowserQueue)
            {
                list = openBrowserQueue.ToArray();
            }

            BrowserProgress browserProgress;
            // Each queued profile is looked up again by its BrowserId and Duplicate. One that has
            // already been dropped, or whose process has not started, is not waited for.
            while ((browserProgress = list.Select((BrowserProgress.BrowserProfile t) => FindBrowserProfile(t.BrowserId, t.Duplicate))?.Select((BrowserProgress.BrowserProfile it) => it?.Process).FirstOrDefault((BrowserProgress it) => it != null)) != null)
            {
                // Blocks until this browser exits or times out. The loop then searches the
                // snapshot again, so it ends only when no queued profile still has a registered
                // process.
                browserProgress.WaitForBrowserTimeoutExit();
            }
        }

        // 添加浏览器到关闭队列中
        public static void AddCloseingBrowserQueue(BrowserProgress.BrowserProfile profile)
        {
            // The key is added without checking for an existing one. The same key can therefore
            // appear more than once, and each copy needs its own RemoveCloseingBrowserQueue call.
            int queueCount = 0;
            lock (closeingBrowserQueue)
            {
                closeingBrowserQueue.Add($"{profile.BrowserId}_{profile.Duplicate}");
                queueCount = closeingBrowserQueue.Count;
            }

            // The count is at least 1 right after an Add, so OnCloseQueueAdded is called on every
            // call.
            if (queueCount > 0)
            {
                BrowserManageProgressModel.OnCloseQueueAdded();
            }
        }

        // 去掉浏览器到关闭队列中
        public static void RemoveCloseingBrowserQueue(BrowserProgress.BrowserProfile profile)
        {
            // List.Remove drops only the first copy of a matching key.
            int removedCount = 0;
            lock (closeingBrowserQueue)
            {
                // OnCloseQueueRemoved is notified only when a key was actually removed. Removing an unknown
                // profile does nothing.
                removedCount = closeingBrowserQueue.Remove($"{profile.BrowserId}_{profile.Duplicate}") ? 1 : 0;
            }

            if (removedCount > 0)
            {
                BrowserManageProgressModel.OnCloseQueueRemoved();
            }
        }

        // 等待浏览器到关闭队列中
        public static void WaitCloseingBrowserQueue(int waitSecond = 30000)
        {
            // waitSecond is compared with elapsed milliseconds, so the default of 30000 waits up
            // to 30 seconds.
            string[] array = null;
            lock (closeingBrowserQueue)
            {
                // Only keys present at this moment are waited for. Keys added later do not extend
                // the wait.
                array = closeingBrowserQueue.Select((string it) => it).ToArray();
            }

            // Returns at once when nothing is queued, without starting the stopwatch.
            if (array.Length == 0)
            {
                return;
            }

            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            while (true)
            {
                List<string> list = null;
                lock (closeingBrowserQueue)
                {
                    // Intersect keeps the snapshot keys that are still queued. For example, a
                    // snapshot of "1_0" and "2_0" with only "2_0" left keeps waiting.
                    list = closeingBrowserQueue.Intersect(array).ToList();
                }

                if (list.Count == 0)
                {
                    break;
                }

                if (stopwatch.ElapsedMilliseconds >= waitSecond)
                {
                    stopwatch.Stop();
                    break;
                }

                // The queue is checked once per second, so the wait can run up to about a second
                // past the limit.
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Decides whether a profile may enter the start-wait queue. Profiles for which IsWaitQueueLimited is false are
        /// admitted without any size check. Others are admitted only while the queue holds 20 or
        /// fewer entries, so the queue can reach 21. A profile that is not admitted is closed with
        /// mode 2, and the method returns false.
        /// </summary>
        static private bool PreBrowserWaitQueue(object profile)
        {
            BrowserProgress.BrowserProfile browserProfile = (BrowserProgress.BrowserProfile)profile;
            if (!TaskManageModel.IsWaitQueueLimited(browserProfile))
            {
                Add();
                return true;
            }

            lock (waitBrowserQueue)
            {
                if (waitBrowserQueue.Count <= 20)
                {
                    Add();
                    return true;
                }
            }

            // A rejected profile is closed with mode 2 here. The caller, OpenWebBrowser, then
            // removes its closing-queue key and registry entry.
            BrowserManageProgressModel.closeBrowser(browserProfile, 2);
            LogHelpers.Info().Message($"{browserProfile.BrowserId} add to wait queue fail").Print();
            return false;
            // Adds the profile only when no entry has the same BrowserId and Duplicate. OnWaitQueueAdded and
            // the log line fire only for a new entry whose profile is not a closing duplicate.
            void Add()
            {
                bool added = false;
                lock (waitBrowserQueue)
                {
                    if (waitBrowserQueue.FirstOrDefault((BrowserProgress.BrowserProfile it) => it.BrowserId == browserProfile.BrowserId && it.Duplicate == browserProfile.Duplicate) == null)
                    {
                        waitBrowserQueue.Add(browserProfile);
                        added = true;
                    }
                }

                if (added && !browserProfile.CloseDuplicateSign)
                {
                    BrowserManageProgressModel.OnWaitQueueAdded(browserProfile);
                    LogHelpers.Info().Message($"{browserProfile.BrowserId} add to wait queue").Print();
                }
            }
        }

        /// <summary>
        /// Removes every wait-queue entry with the profile's BrowserId and Duplicate, the same pair
        /// Add uses to prevent duplicates. An equal pair on a different object is removed too.
        /// </summary>
        static private void PostBrowserWaitQueue(object profile)
        {
            BrowserProgress.BrowserProfile browserProfile = (BrowserProgress.BrowserProfile)profile;
            lock (waitBrowserQueue)
            {
                waitBrowserQueue.RemoveAll((BrowserProgress.BrowserProfile it) => it.BrowserId == browserProfile.BrowserId && it.Duplicate == browserProfile.Duplicate);
            }
        }

        // 重启浏览器
        public static void RestartWebBrowser(string browserId, int duplicate)
        {
            // Acts only on a registered browser whose Status is 3. Otherwise nothing happens.
            // Every observer then gets OnOpenSucceedBrowser with a new provider.
            IBrowserDataProvider browserDataProvider = FindBrowserDataProvider(browserId, duplicate);
            if (browserDataProvider != null && browserDataProvider.Profile.Status == 3)
            {
                IBrowserDataProvider newDataProvider = CreateDataProvider(browserId, REBundle.BrowserRunType, browserDataProvider.Profile.StarBrowseInfo, browserDataProvider.Profile.CoreType, browserDataProvider.Profile.Duplicate);
                // The new provider's fresh profile is replaced by the existing profile object, so
                // that object keeps its pid, start time and other state. Only its Status is reset
                // to 0.
                newDataProvider.Profile = browserDataProvider.Profile;
                newDataProvider.Profile.Status = 0;
                BrowserMsg browserMsg = BrowserClassifyUtil.CreateBrowserMsg(newDataProvider);
                foreach (IBrowserObserver sBrowserObserver in sBrowserObserverList)
                {
                    sBrowserObserver.OnOpenSucceedBrowser(newDataProvider);
                }
            }
        }

        /// <summary>
        /// Opens the workbench under the fixed id "-1" with the workbench run type and duplicate 0,
        /// and returns what OpenWebBrowser reports.
        /// </summary>
        public static bool OpenWorkbench(string url = null)
        {
            string fileName = FileHelpers.GetFileName(url);
            if (fileName.ToStr().ToLower() == "Find.wb3".ToLower())
            {
                url = url.Replace($"file://{SuperBrowserAppInfo.WorkbenchPackagePath}/", $"file://{SuperBrowserAppInfo.WorkbenchPath}/");
            }

            if (!OpenWebBrowser("-1".ToStr(), REBundle.WorkbenchRunType, StarBrowseTaskModel.CreateWorkbenchStarInfo(url), 0))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Opens under the fixed id "-3" with the container run type and the default duplicate 0,
        /// using the same start-info builder as the workbench.
        /// </summary>
        public static bool OpenContainer(string url = null)
        {
            string data = "-3";
            StarBrowseInfo starInfo = StarBrowseTaskModel.CreateWorkbenchStarInfo(url);
            if (!OpenWebBrowser(data, REBundle.ContainerRunType, starInfo))
            {
                return false;
            }

            return true;
        }

        // 打开浏览器窗口
        public static bool OpenWebBrowser(string browserId, int runType, StarBrowseInfo starInfo, int duplicate = 0)
        {
            // Checks permission, an existing live process, the count limit, locks, the exchange
            // limit and the core executable. It then queues and registers a profile and, for the
            // Standard run type, starts the launch task. It returns false on any failed check, and
            // also for any other run type once that run type's open-queue entry has been added. A
            // denied permission is toasted in the tooltip language, which is switched back
            // afterwards, and stored through PageHtmlDataStorage.
            if (!DBManageModel.OperationModifyPermission(false, out string reason, null, true))
            {
                LangeageManageModel.ChangeLangeage(TextEnum.SB_ToolTip);
                BrowserManageProgressModel.BrowerToast(LangeageManageModel.GetText("1018") + ": " + reason);
                LangeageManageModel.ChangeLangeage(TextEnum.SuperBrowser);
                PageHtmlDataStorage.AddPageHtmlDataStorage(browserId, null, reason, false);
                return false;
            }

            IBrowserDataProvider browserDataProvider = FindBrowserDataProvider(browserId, duplicate);
            // A registered browser whose pid is still alive is not opened again. Statuses 1 to 3
            // get one toast and any other status gets another.
            if (browserDataProvider != null && browserDataProvider.Profile.Pid > 0 && Process.GetProcesses().Any((Process it) => it.Id == browserDataProvider.Profile.Pid))
            {
                LogHelpers.Info().Message("brower is exit").Print();
                if (browserDataProvider.Profile.Status >= 1 && browserDataProvider.Profile.Status < 4)
                {
                    BrowserManageProgressModel.BrowerToast("PI003");
                }
                else
                {
                    BrowserManageProgressModel.BrowerToast("PI001");
                }

                return false;
            }

            // The limit from GetMaxBrowserCount is checked against GetBrowserCount, which leaves out closing
            // duplicates.
            if (GetBrowserCount() >= ProfileManageModel.GetMaxBrowserCount())
            {
                LogHelpers.Info().Message("Maximum limit has been reached").Print();
                BrowserManageProgressModel.BrowerToast("CW011");
                return false;
            }

            // A locked profile makes the open fail without a toast.
            if (ProfileManageModel.IsLocked(browserId, out int _))
            {
                return false;
            }

            // The pending-open check and the queuing of the new profile both happen under this
            // lock, so two concurrent opens of the same id and duplicate cannot both be queued.
            lock (openBrowserQueue)
            {
                BrowserProgress.BrowserProfile browserProfile = null;
                // SingleOrDefault would throw on two pending entries with one id and duplicate.
                // The check-then-add under this lock keeps this method from creating them.
                if ((browserProfile = openBrowserQueue.SingleOrDefault((BrowserProgress.BrowserProfile it) => it.BrowserId == browserId && it.Duplicate == duplicate)) != null)
                {
                    LogHelpers.Info().Message("is queue already exist").Print();
                    // When Closeie is 2 or more, the pending browser becomes a closing duplicate
                    // with exit state 1, its close event is released, and a named task waits 60
                    // seconds through WaitDelegate. In every case this branch returns true.
                    if (starInfo.Closeie >= 2)
                    {
                        SuperBrowserCefApp.awE(browserProfile.BrowserId.ToInt(), duplicate);
                        browserProfile.LastUpdateTime = DateTime.Now;
                        browserProfile.CloseExitState = 1;
                        browserProfile.CloseDuplicateSign = true;
                        browserProfile.ReleaseCloseEvent();
                        browserProfile.WaitDelegate = delegate (object item)
                        {
                            Thread.Sleep(60000);
                            return Task.FromResult(0);
                        };
                        TaskHelpers.RunSync("WaitCloseForOpen", new Func<object, Task>(browserProfile.WaitDelegateAction), browserProfile);
                    }

                    return true;
                }

                browserProfile = null;
                // The exchange process limit blocks the open only once two or more browsers are
                // counted. reason2 supplies both the toast text and the stored reason.
                if (!ExchangeManageModel.ExchangeIsMaxProcess(out string reason2, Process.GetCurrentProcess().Id.ToStr()) && GetBrowserCount() >= 2)
                {
                    LogHelpers.Info().Source("Kiri_0767").Message(reason2).Print();
                    LangeageManageModel.ChangeLangeage(TextEnum.SB_ToolTip);
                    BrowserManageProgressModel.BrowerToast($"{LangeageManageModel.GetText("1018")}: {reason2}", true);
                    LangeageManageModel.ChangeLangeage(TextEnum.SuperBrowser);
                    PageHtmlDataStorage.AddPageHtmlDataStorage(browserId, null, reason2, false);
                    return false;
                }

                // UserDataPath is treated as relative to UserDataRoot and is made absolute here. Passing an
                // absolute path is also safe, because Path.Combine then returns the second path
                // unchanged.
                starInfo.UserDataPath = Path.Combine(SuperBrowserAppInfo.UserDataRoot, starInfo.UserDataPath);
                // When PlatformConfigModel has a DLLPath, the block below is skipped and
                // starInfo.AppExePath is used as given.
                object coreDir = starInfo.SyAppPath;
                string value = "";
                if (string.IsNullOrEmpty(PlatformConfigModel.Instance.DLLPath))
                {
                    // The core folder is SYAppPath from XToolStatus data, lower-cased, under
                    // BrowserCorePath. The executable is WhsCoreExe inside that folder.
                    value = XToolStatus.GetDataJson().GetValue("SYAppPath").ToLower();
                    coreDir = Path.Combine(SuperBrowserAppInfo.BrowserCorePath, value);
                    starInfo.AppExePath = Path.Combine(coreDir.ToString(), PlatformConfigModel.Instance.WhsCoreExe);
                    if (!Directory.Exists(SuperBrowserAppInfo.BrowserCorePath))
                    {
                        BrowserManageProgressModel.BrowerToast("CoreN413", true);
                        return false;
                    }

                    // If the core root exists but the named folder does not, XToolStatus is reset
                    // and the name is read once more. A second miss fails the open.
                    if (Directory.Exists(SuperBrowserAppInfo.BrowserCorePath) && !Directory.Exists(coreDir.ToString()))
                    {
                        XToolStatus.Reset();
                        value = XToolStatus.GetDataJson().GetValue("SYAppPath").ToLower();
                        coreDir = Path.Combine(SuperBrowserAppInfo.BrowserCorePath, value);
                        starInfo.AppExePath = Path.Combine(coreDir.ToString(), PlatformConfigModel.Instance.WhsCoreExe);
                        if (!Directory.Exists(coreDir.ToString()))
                        {
                            BrowserManageProgressModel.BrowerToast("CoreN413", true);
                            return false;
                        }
                    }
                }

                // However AppExePath was set, the file must exist, or the open fails with a toast.
                if (!File.Exists(starInfo.AppExePath))
                {
                    BrowserManageProgressModel.BrowerToast("PI005");
                    return false;
                }

                // An empty VPNUnique is filled from the shared profile values for this id.
                if (string.IsNullOrEmpty(starInfo.VPNUnique))
                {
                    starInfo.VPNUnique = (SharedProfileValueModel.GetVPNUnique(browserId) as string);
                }

                // A missing globalSetting gets an empty object, because browserCoreVersion is
                // written into it after the lock.
                JObject globalSetting = starInfo.globalSetting;
                if (globalSetting == null)
                {
                    globalSetting = (starInfo.globalSetting = new JObject());
                }

                starInfo.DomainWhiteRules = SharedGlobalSetting.Instance.GetValueByClassify("DomainWhiteRules");
                starInfo.ResourceHashVersion = SharedGlobalSetting.Instance.ResourceHashVersion;
                // The exchange node URL always points at localhost on the current nodePort.
                starInfo.ExchangeNodeUrl = ("wss://localhost:" + ExchangeManageModel.nodePort);
                // The profile queued here is a different object from the one registered below. The
                // two are matched by BrowserId and Duplicate.
                BrowserProgress.BrowserProfile openProfile = new BrowserProgress.BrowserProfile(browserId, runType, starInfo);
                openBrowserQueue.Add(openProfile);
            }

            // The core type stored for the id is used unless the start info names a positive
            // CoreType. The chosen value is written into globalSetting.browserCoreVersion.
            CoreType coreType = BrowserBasicModel.BrowserProfileModel.GetCoreType(browserId);
            LogHelpers.Info().Source("Kiri_093").Message("BrowserId:" + browserId + ";CoreType:" + coreType).Print();
            if (starInfo.CoreType > 0)
            {
                coreType = starInfo.CoreType;
            }

            starInfo.globalSetting["browserCoreVersion"] = (int)coreType;
            LogHelpers.Info().Source("Kiri_093").Message("BrowserId:" + browserId + ";StarInfoCoreType:" + coreType).Print();
            IBrowserDataProvider newDataProvider = null;
            BrowserProgress process = null;
            BrowserMsg browserMsg = null;
            if (runType == (int)BrowserTypeEnum.Standard)
            {
                // The profile is registered before the launch task exists, so lookups and
                // GetBrowserCount already see it while it starts. Provider and profile point at
                // each other through Profile and DataProvider.
                newDataProvider = CreateDataProvider(browserId, runType, starInfo, coreType, duplicate);
                newDataProvider.Profile.DataProvider = newDataProvider;
                lock (sBrowserProfileList)
                {
                    sBrowserProfileList.Add(newDataProvider.Profile);
                }
                TaskHelpers.RunSync("_06");
                browserMsg = BrowserClassifyUtil.CreateBrowserMsg(newDataProvider);
                process = CreateBrowserProgress(newDataProvider);
                // A browserId that is not an integer, or is negative such as "-1", sets
                // ExchangeManageModel.termEvent.
                if (!int.TryParse(browserId, out int numericId) || numericId < 0)
                {
                    ExchangeManageModel.termEvent.Set();
                }
            }

            if (newDataProvider == null)
            {
                return false;
            }

            // The closing-queue key is added before launching, so WaitCloseingBrowserQueue also
            // waits for browsers still starting. The task's finally block, or the
            // rejected-admission branch, removes it.
            AddCloseingBrowserQueue(newDataProvider.Profile);

            TaskHelpers.RunSync("_08");
            StarBrowseInfo obj2 = newDataProvider.Profile.StarBrowseInfo;
            // Every observer is told about progress mode avK at 33 before admission to the wait
            // queue is decided.
            foreach (IBrowserObserver sBrowserObserver in sBrowserObserverList)
            {
                sBrowserObserver.OnRunningBrowser(newDataProvider, (int)BrowserProgress.BrowserRunProgressMode.avK, 33);
            }

            TaskHelpers.RunSync("_10");
            object obj3 = null;
            if (runType == (int)BrowserTypeEnum.Standard)
            {
                // The task arguments are packed into one list: the provider at index 0, the
                // scheduler at 1, then two true flags passed on to process.Open.
                List<object> list = new List<object>();
                list.Add(newDataProvider);
                if (PreBrowserWaitQueue(newDataProvider.Profile))
                {
                    // Each launch gets its own LimitedConcurrencyLevelTaskScheduler with the GetStartConcurrency
                    // limit. The same object is passed to process.Open and used as the task's
                    // scheduler.
                    list.Add(obj3 = new LimitedConcurrencyLevelTaskScheduler(ProfileManageModel.GetStartConcurrency()));
                    list.Add(true);
                    list.Add(true);
                    // The scheduler argument is read from obj3 before obj3 is reassigned to the
                    // started task, which runs LongRunning and AttachedToParent.
                    obj3 = ((Task<object>)TaskManageModel.BrowserTaskManage.StartNewCustom<object>(delegate (object item)
                    {
                        List<object> taskArgs = (List<object>)item;
                        IBrowserDataProvider taskDataProvider = (IBrowserDataProvider)taskArgs[0];
                        // Each launch creates a new unsignalled event. The finally block sets and
                        // disposes it, so any thread waiting on it wakes once the launch ends.
                        taskDataProvider.Profile.BrowserOpenThreadEvent = new ManualResetEvent(false);
                        try
                        {
                            // Before opening, SetBrowserCloseAlert(true) updates the print alerts
                            // of the other running browsers.
                            BrowserManagerModel.SetBrowserCloseAlert(true);
                            BrowserProgress.avY.SbPublicUserProfileString = taskDataProvider.Profile.SbPublicUserProfileString;
                            // When Open returns or throws, the finally block logs the process exit
                            // and unwinds everything this launch set up.
                            process.Open(browserMsg, taskArgs[1], (bool)taskArgs[2], (bool)taskArgs[3]);
                            // The task result is true only when Open completes without an
                            // exception. After a caught exception the task falls through to return
                            // false.
                            return true;
                        }
                        catch (Exception arg2)
                        {
                            LogHelpers.Error().Message("error->exception:" + arg2).Print();
                        }
                        finally
                        {
                            BrowserProgress.BrowserProfile browserProfile = taskDataProvider.Profile;
                            browserProfile.Status = 2;
                            LogHelpers.Info().Message(string.Format("Process（{0}） Exit", new object[1]
                            {
                            taskDataProvider.Profile.Pid
                            })).Print();
                            BrowserManageProgressModel.OpenBrowserChangeStatus(taskDataProvider.Profile.BrowserId, taskDataProvider.Profile.Duplicate);
                            // Each mutex helper is released and disposed only when present. The
                            // open event is set before it is disposed, and a failure there is only
                            // logged.
                            if (browserProfile.MutexHelper_WaitQueue != null)
                            {
                                browserProfile.MutexHelper_WaitQueue.Release();
                                browserProfile.MutexHelper_WaitQueue.Dispose();
                            }

                            if (browserProfile.MutexHelper_StartProgres != null)
                            {
                                browserProfile.MutexHelper_StartProgres.Release();
                                browserProfile.MutexHelper_StartProgres.Dispose();
                            }

                            if (browserProfile.BrowserOpenThreadEvent != null)
                            {
                                try
                                {
                                    browserProfile.BrowserOpenThreadEvent.Set();
                                    browserProfile.BrowserOpenThreadEvent.Dispose();
                                }
                                catch (Exception ex)
                                {
                                    LogHelpers.Fatal().Message("Set browserOpenThreadEvent => " + ex.Message).Print();
                                }
                            }

                            long pid = taskDataProvider.Profile.Pid;
                            try
                            {
                                if (browserProfile.Pid > 0 && browserProfile.Pid != pid)
                                {
                                    BrowserManageProgressModel.closeBrowser(taskDataProvider.Profile, 0);
                                    taskDataProvider.Profile.CloseExitState = browserProfile.CloseExitState;
                                }
                            }
                            catch (Exception ex3)
                            {
                                LogHelpers.Exception(LogType.File | LogType.Screen).Source("Util → ").Message($"{ex3.GetStr()} => " + ex3.Message).Print();
                            }

                            // Unwind order: release the close event, drop the closing-queue key,
                            // notify the interior observer, leave the wait queue, then leave the
                            // registry and the open queue.
                            taskDataProvider.Profile.ReleaseCloseEvent();
                            RemoveCloseingBrowserQueue(taskDataProvider.Profile);
                            sInteriorBrowserObserver.OnCloseBrowser(taskDataProvider, taskDataProvider.Profile.CloseExitState);
                            PostBrowserWaitQueue(taskDataProvider.Profile);
                            RemoveBrowserProfile(taskDataProvider.Profile);
                            FindBrowserDataProvider(taskDataProvider.Profile.BrowserId);
                            // A fresh snapshot taken after the removal decides whether any browser
                            // with RunningBrowserType 1 is still at status 2.
                            BrowserProgress.BrowserProfile[] array = null;
                            lock (sBrowserProfileList)
                            {
                                array = sBrowserProfileList.ToArray();
                            }

                            bool noRunningStandard = array == null || !array.Any((BrowserProgress.BrowserProfile it) => it.RunningBrowserType == 1 && it.Status == 2);
                            IEnumerable<IBrowserDataProvider> enumerable = BrowserClassifyUtil.GetBrowserDataProvider(null, true, false);
                            int num3 = 0;
                            int providerCount = 0;
                            // Providers of public user profiles that still have a live process get
                            // their main window flagged BUSY on the power bar.
                            foreach (var item3 in enumerable)
                            {
                                BrowserProgress.BrowserProfile profile = item3.Profile;
                                num3++;
                                providerCount++;
                                if (profile.IsPublicUserProfile && profile.Pid > 0)
                                {
                                    Process ownerProcess = Process.GetProcesses().FirstOrDefault((Process it) => it.Id == profile.Pid);
                                    if (ownerProcess != null && !ownerProcess.MainWindowHandle.IsBlank())
                                    {
                                        WindowManageModel.SetUseFlagForFormOnPowerBar(ownerProcess.MainWindowHandle, "BUSY");
                                    }
                                }
                            }

                            // When no providers remain and no such browser is still at status 2,
                            // each observer gets OnActivat with a provider chosen for its own
                            // type.
                            if (providerCount == 0 && noRunningStandard)
                            {
                                foreach (IBrowserObserver sBrowserObserver2 in sBrowserObserverList)
                                {
                                    sBrowserObserver2.OnActivat(BrowserClassifyUtil.analyticalBrowser(sBrowserObserver2.GetType()));
                                }
                            }
                        }

                        return false;
                    }, list, ((TaskScheduler)obj3), TaskCreationOptions.LongRunning, TaskContinuationOptions.AttachedToParent));
                }
                else
                {
                    // Not admitted to the wait queue: nothing is launched, so the profile leaves
                    // the closing queue, the registry and the open queue, and the open fails.
                    RemoveCloseingBrowserQueue(newDataProvider.Profile);
                    RemoveBrowserProfile(newDataProvider.Profile);
                    return false;
                }
            }

            // True means the launch was handed to the task or queued, not that the browser has
            // started.
            return true;
        }

        // 关闭浏览器方法
        public static void CloseWebBrowser(string browserId, int duplicate, int exitedState = 0)
        {
            // Calls OperationModifyPermission for the id unless the exit state is ForceKill, then
            // queues the close. Nothing is closed when no profile with this id and duplicate is
            // registered.
            IBrowserDataProvider browserDataProvider = FindBrowserDataProvider(browserId, duplicate);
            if (browserDataProvider != null && exitedState != (int)BrowserCustomExitCode.ForceKill)
            {
                DBManageModel.OperationModifyPermission(true, out _, browserId);
            }

            // The task closes the duplicate asked for, found above, not the first one of the id.
            CloseWebBrowserTaskSync(browserId, delegate (IBrowserDataProvider dataProvider)
            {
                if (browserDataProvider != null)
                {
                    // UpdateCloseMode records the exit state before closeBrowser runs with mode 0.
                    browserDataProvider.Profile.UpdateCloseMode(exitedState);
                    BrowserManageProgressModel.closeBrowser(browserDataProvider.Profile, 0);
                }
            });
        }

        // 清理浏览器用户数据
        public static bool ClearBrowserUserData(string browserId, int duplicate, bool onlyLocal, out string statusCode)
        {
            // Works only on a registered browser. An unknown id and duplicate return false with
            // the status code "scripts  3".
            TaskHelpers.RunSync("_16");
            IBrowserDataProvider browserDataProvider = FindBrowserDataProvider(browserId, duplicate);
            if (browserDataProvider == null)
            {
                statusCode = "scripts  3";
                return false;
            }

            TaskHelpers.RunSync("_18");
            BrowserProgress.BrowserProfile profile = browserDataProvider.Profile;
            // User data is first deleted through the Chromium path helper for the profile's core
            // type.
            POSProcHelpers.FindChromiumPath(profile.CoreType).DeleteUserData(profile, null);
            TaskHelpers.RunSync("_20");
            // The user-data folder itself is removed only when it is the default path or onlyLocal
            // is set. Browsers with RunningBrowserType 1 get an extra DeleteUserData pass first.
            if (profile.StarBrowseInfo.UserDataPathIsDef || onlyLocal)
            {
                if (profile.RunningBrowserType == 1)
                {
                    POSProcHelpers.FindChromiumPath(profile.CoreType).DeleteUserData(profile, null, true, true, false, true);
                }

                FileHelpers.DeleteDirectory(profile.StarBrowseInfo.UserDataPath, true, true, true);
            }

            // Success always returns the status code "scripts  5".
            statusCode = "scripts  5";
            return true;
        }

        /// <summary>
        /// The returned task is always already complete, so callers cannot wait for the close
        /// through it.
        /// </summary>
        protected static Task CloseWebBrowserTaskSync(string browserId, Action<IBrowserDataProvider> action)
        {
            // The action runs only when some profile of the id is registered. It receives the
            // first matching provider, and any exception it throws is swallowed. The task name
            // replaces dashes with underscores, so id "-1" gives closeBrowser__1.
            IBrowserDataProvider dataProvider = FindBrowserDataProvider(browserId);
            if (dataProvider != null)
            {
                var _ = TaskHelpers.RunSync($"closeBrowser_{browserId.ToStr().Replace("-", "_")}", async () => { try { action(dataProvider); } catch { } });
            }

            return Task.FromResult(0);
        }

        // 批量清理浏览器用户数据
        public static bool BatchClearBrowserUserData(string[] browserIds, bool onlyLocal, JObject clearType, bool keep_cookie, bool keep_sid, out string statusCode)
        {
            // Closes every listed browser, then clears each one's data in parallel. The method
            // returns true with statusCode "1" when the parallel loop completes and the app is not
            // exiting. Otherwise it returns false with "2". A stop from any iteration ends the
            // whole loop.
            foreach (string browserId in browserIds)
            {
                // The interior observer is told about each id's default user-data directory with
                // debugging port 0, before any permission check.
                sInteriorBrowserObserver.OnBrowserEnvironmentFinish(FindBrowserDataProvider(browserId), "--user-data-dir=\"" + Path.Combine(SuperBrowserAppInfo.UserDataRoot, browserId) + "\"", 0);
                // Ids that fail the permission check are skipped in this closing pass. The
                // parallel pass checks again.
                if (!DBManageModel.OperationModifyPermission(true, out _, browserId))
                {
                    continue;
                }

                CloseWebBrowserTaskSync(browserId, delegate (IBrowserDataProvider dataProvider)
                {
                    if (dataProvider != null)
                    {
                        // This pre-clear close uses close mode 6, the same mode used again after
                        // the data is cleared below.
                        dataProvider.Profile.UpdateCloseMode(6);
                        BrowserManageProgressModel.closeBrowser(dataProvider.Profile, 0);
                    }
                });
            }

            // Parallel.ForEach hands each iteration the loop state so it can call Stop. After a
            // Stop, IsCompleted is false and the method reports failure.
            ParallelLoopResult parallelLoopResult = Parallel.ForEach(browserIds, delegate (string browserId, ParallelLoopState loopState, long index)
            {
                // Each browser reads its own history, cache and cookie flags, so the reassignments
                // for a running browser below change only that browser's clear.
                object clearHistory = clearType["history"];
                object clearCache = clearType["cache"];
                object clearCookie = clearType["cookie"];
                if (TaskHelpers.IsExitting)
                {
                    loopState.Stop();
                }
                else
                {
                    // DomainBlackEvent is reset for this numeric id before the permission check.
                    DomainBlackEvent.Reset(browserId.ToInt());
                    if (DBManageModel.OperationModifyPermission(true, out string _, browserId))
                    {
                        // Waits while the number of processes named CefExecuteName is at or above
                        // the per-core delete limit, rechecking once a second. After 60 checks the
                        // whole loop is stopped, but this iteration still goes on to the clear
                        // below.
                        Process[] processesByName = Process.GetProcessesByName(BrowserBasicModel.SAppRunModel.CefExecuteName);
                        int coreProcessCount = processesByName.Count();
                        CoreType coreType = BrowserBasicModel.BrowserProfileModel.GetCoreType(browserId);
                        int waitSeconds = 0;
                        while (coreProcessCount >= BrowserBasicModel.SAppRunModel.DeleteMaxNumByCore(coreType))
                        {
                            if (waitSeconds >= 60)
                            {
                                loopState.Stop();
                                break;
                            }

                            TaskHelpers.RunSync("_24");
                            waitSeconds++;
                            Thread.Sleep(1000);
                            processesByName = Process.GetProcessesByName(BrowserBasicModel.SAppRunModel.CefExecuteName);
                            coreProcessCount = processesByName.Count();
                        }

                        ClearUserInfoOptions clearOptions = null;
                        // CreateOptions gets the cache flag, a callback that toasts and logs
                        // progress text, and a delegate holding the clear steps below. That
                        // delegate captures clearOptions so it can call StopCefHandle when the app
                        // is exiting.
                        clearOptions = BrowserData.CreateOptions(browserId, clearCache.ToBool(), new Action<string>(delegate (string item)
                        {
                            BrowserManageProgressModel.BrowerToast("CE567", true, item, null);
                            LogHelpers.Info().Message("SettingForm::CleanUserData => " + item).Print();
                        }), "", delegate
                        {
                            // Clearing history also clears recent documents and form history,
                            // passing the keep flags as strings.
                            if (clearHistory.ToBool())
                            {
                                BrowserData.ClearRecentDocumentsHistory(browserId.ToInt());
                                CefFormHelpers.ClearFormHistory("", keep_cookie.ToStr(), keep_sid.ToStr(), true, browserId.ToInt());
                            }

                            bool keepSucceeded = true;
                            // Closes the browser with close mode 5 before OperationDbFileStream
                            // runs for the id.
                            CloseWebBrowserTaskSync(browserId.ToInt().ToStr(), delegate (IBrowserDataProvider dataProvider)
                            {
                                if (dataProvider != null)
                                {
                                    dataProvider.Profile.UpdateCloseMode(5);
                                    BrowserManageProgressModel.closeBrowser(dataProvider.Profile, 0);
                                }
                            });
                            // When OperationDbFileStream fails, the keep-cookie and keep-SID steps
                            // are skipped and its reason is toasted.
                            if (DBManageModel.OperationDbFileStream(true, out string reason, browserId, false))
                            {
                                if (TaskHelpers.IsExitting)
                                {
                                    loopState.Stop();
                                    clearOptions?.StopCefHandle?.Invoke();
                                }
                                else
                                {
                                    // Removes the saved <id>_show_bookmarks.json under the
                                    // Chromium data folder.
                                    JsonHelpers.DeleteJsonFile(SuperBrowserAppInfo.mErGrobrowseChromiumData.FullName + $"\\{browserId}_show_bookmarks.json");
                                    // For Chromium version 90 or later, cookies are written to
                                    // <id>_cookies.json, the file that agf is later polled with.
                                    if (keep_cookie.ToBool() && BrowserData.GetCmyChromeVersion(browserId.ToInt()) >= 90)
                                    {
                                        BrowserData.Getcookies(SuperBrowserAppInfo.mErGrobrowseChromiumData.FullName + $"\\{browserId}_cookies.json", null);
                                    }

                                    // keep_sid is a comma-separated list with empty parts dropped.
                                    // For example, "a,,b" gives two entries and an empty string
                                    // gives none.
                                    string[] keep_sidArr = (from it in ((string[])keep_sid.ToStr().Split(','))
                                                            where it != ""
                                                            select it).ToArray();
                                    if (keep_cookie.ToBool())
                                    {
                                        string path = SuperBrowserAppInfo.mErGrobrowseChromiumData.FullName + $"\\{browserId}_cookies.json";
                                        if (BrowserData.GetCmyChromeVersion(browserId.ToInt()) >= 90)
                                        {
                                            BrowserData.Getcookies(path, null);
                                        }

                                        // Each toast switches to this browser's language and then
                                        // back to the main language.
                                        LangeageManageModel.ChangeLangeage(BrowserClassifyUtil.GetLangeageEnumByBroer(browserId.ToInt()));
                                        BrowserManageProgressModel.BrowerToast("clearCookieing");
                                        LangeageManageModel.ChangeLangeage(TextEnum.SuperBrowser);
                                        if (BrowserData.ClearUserData(browserId, Booleancs.True, Booleancs.True, Booleancs.True, "", "", "", "", false))
                                        {
                                            if (keep_cookie.ToBool() && File.Exists(path))
                                            {
                                                // Polls every 100 ms until agf accepts the saved
                                                // cookie file. After 60 seconds, as with the core
                                                // wait above, the keep counts as failed.
                                                for (int tries = 0; !BrowserData.agf(path); tries++)
                                                {
                                                    if (tries >= 600)
                                                    {
                                                        keepSucceeded = false;
                                                        break;
                                                    }

                                                    Thread.Sleep(100);
                                                }
                                            }

                                            LangeageManageModel.ChangeLangeage(BrowserClassifyUtil.GetLangeageEnumByBroer(browserId.ToInt()));
                                            BrowserManageProgressModel.BrowerToast("clearCookieDone");
                                            LangeageManageModel.ChangeLangeage(TextEnum.SuperBrowser);
                                        }
                                        else
                                        {
                                            LangeageManageModel.ChangeLangeage(BrowserClassifyUtil.GetLangeageEnumByBroer(browserId.ToInt()));
                                            BrowserManageProgressModel.BrowerToast("clearCookieFail");
                                            LangeageManageModel.ChangeLangeage(TextEnum.SuperBrowser);
                                            keepSucceeded = false;
                                        }
                                    }

                                    // ClearLocalStorageIndDB receives the SIDs to keep. On
                                    // success, the saved cookie file is polled again with the same
                                    // 600-try, 100 ms limit.
                                    if (keep_sidArr.Length != 0)
                                    {
                                        LangeageManageModel.ChangeLangeage(BrowserClassifyUtil.GetLangeageEnumByBroer(browserId.ToInt()));
                                        BrowserManageProgressModel.BrowerToast("clearSidLocalStorageing");
                                        LangeageManageModel.ChangeLangeage(TextEnum.SuperBrowser);
                                        if (BrowserData.ClearLocalStorageIndDB(browserId, keep_sidArr, ""))
                                        {
                                            if (keep_cookie.ToBool() && File.Exists(SuperBrowserAppInfo.mErGrobrowseChromiumData.FullName + $"\\{browserId}_cookies.json"))
                                            {
                                                for (int tries = 0; !BrowserData.agf(SuperBrowserAppInfo.mErGrobrowseChromiumData.FullName + $"\\{browserId}_cookies.json"); tries++)
                                                {
                                                    if (tries >= 600)
                                                    {
                                                        keepSucceeded = false;
                                                        break;
                                                    }

                                                    Thread.Sleep(100);
                                                }
                                            }

                                            LangeageManageModel.ChangeLangeage(BrowserClassifyUtil.GetLangeageEnumByBroer(browserId.ToInt()));
                                            BrowserManageProgressModel.BrowerToast("clearSidLocalStorageDone");
                                            LangeageManageModel.ChangeLangeage(TextEnum.SuperBrowser);
                                        }
                                        else
                                        {
                                            LangeageManageModel.ChangeLangeage(BrowserClassifyUtil.GetLangeageEnumByBroer(browserId.ToInt()));
                                            BrowserManageProgressModel.BrowerToast("clearSidLocalStorageFail");
                                            LangeageManageModel.ChangeLangeage(TextEnum.SuperBrowser);
                                            keepSucceeded = false;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                LangeageManageModel.ChangeLangeage(BrowserClassifyUtil.GetLangeageEnumByBroer(browserId.ToInt()));
                                BrowserManageProgressModel.BrowerToast("ErrorO001", true, reason, null);
                                LangeageManageModel.ChangeLangeage(TextEnum.SuperBrowser);
                            }

                            // Form history data is cleared and the browser is closed again with
                            // mode 6 before the main clear.
                            CefFormHelpers.ClearFormHistoryData(browserId);
                            CloseWebBrowserTaskSync(browserId.ToInt().ToStr(), delegate (IBrowserDataProvider dataProvider)
                            {
                                if (dataProvider != null)
                                {
                                    dataProvider.Profile.UpdateCloseMode(6);
                                    BrowserManageProgressModel.closeBrowser(dataProvider.Profile, 0);
                                }
                            });
                            // Clears using this browser's flags read from clearType. history
                            // also drives form data, and cache also drives the extended cache.
                            if (BrowserData.ClearUserData(browserId, history: clearHistory.ToBool(), form: clearHistory.ToBool(), cache: clearCache.ToBool(), extendCache: clearCache.ToBool(), popupBlock_exCt: "", failedload_exCt: "", others_exCt: "", cookie: clearCookie.ToBool()))
                            {
                                if (TaskHelpers.IsExitting)
                                {
                                    loopState.Stop();
                                    clearOptions?.StopCefHandle?.Invoke();
                                    return;
                                }

                                // When cookies are cleared, the result of operationDbById with
                                // code 10 decides which text accompanies the statusC002 toast.
                                if (clearCookie.ToBool())
                                {
                                    string empty = string.Empty;
                                    string websqlErrorInfo = "";
                                    if (DBManageModel.operationDbById(10, browserId, websqlErrorInfo))
                                    {
                                        BrowserManageProgressModel.BrowerToast("statusC002", false, SuperBrowserAppInfo.mergeWebsqlPath);
                                    }
                                    else
                                    {
                                        BrowserManageProgressModel.BrowerToast("statusC002", false, empty);
                                    }
                                }

                                if (TaskHelpers.IsExitting)
                                {
                                    loopState.Stop();
                                    clearOptions?.StopCefHandle?.Invoke();
                                }
                                else
                                {
                                    // A failed cookie or SID keep shows a statusC024 warning
                                    // instead of the plain statusC002 toast.
                                    if (keepSucceeded)
                                    {
                                        BrowserManageProgressModel.BrowerToast("statusC002");
                                    }
                                    else
                                    {
                                        BrowserManageProgressModel.BrowerToast("", true, XMessage.Warning("statusC024"));
                                    }
                                }
                            }
                            else
                            {
                                BrowserManageProgressModel.BrowerToast("statusC004");
                            }
                        }, null);
                        TaskHelpers.RunSync("_26");
                        LogHelpers.Info().Source("Kiri_0758").Message("Clear User Data BrowserId: " + browserId.ToInt()).Print();
                        // After the options are built, a browser not registered under its numeric
                        // id has its local storage, cache and form data cleared directly. A
                        // registered one instead gets the request on its start info and is closed
                        // with mode 2.
                        IBrowserDataProvider browserDataProvider = FindBrowserDataProvider(browserId.ToInt().ToStr());
                        if (browserDataProvider == null)
                        {
                            BrowserData.ClearLocalStorageInfo(browserId);
                            BrowserData.ClearCacheByBrowserId(browserId, clearOptions);
                            BrowserManageProgressModel.BrowerToast("statusC002");
                            CefFormHelpers.ClearFormHistoryData(browserId);
                        }
                        else
                        {
                            CefFormHelpers.ClearFormHistory(browserId);
                            BrowserProgress.BrowserProfile profile = browserDataProvider.Profile;
                            StarBrowseInfo starInfo = profile.StarBrowseInfo;
                            // EasyOpenType 10 and the APIClearUserData fields carry the clear
                            // request on the profile's start info.
                            starInfo.EasyOpenType = 10;
                            starInfo.APIClearUserDataKeepCookie = keep_cookie;
                            starInfo.APIClearUserDataKeepCookieSID = keep_sid;
                            starInfo.APIClearUserDataInfo = clearType;
                            // DelDataMethod rereads the core type for the id and deletes user data
                            // through that core's Chromium path helper.
                            clearOptions.DelDataMethod = delegate (string appPath)
                            {
                                profile.CoreType = BrowserBasicModel.BrowserProfileModel.GetCoreType(browserId);
                                POSProcHelpers.FindChromiumPath(profile.CoreType).DeleteUserData(profile, null, false, false, false, true);
                            };
                            // The flags start false, and each clearType key that is not true turns
                            // some back on: "0" turns on all three, "1", "3", "4" and "5" turn on
                            // history, and "2" turns on cache and cookie. Example: "2" false and
                            // the others true clears only cache and cookie.
                            clearHistory = false;
                            clearCache = false;
                            clearCookie = false;
                            if (!clearType["0"].ToBool())
                            {
                                clearHistory = true;
                                clearCache = true;
                                clearCookie = true;
                            }

                            if (!clearType["1"].ToBool())
                            {
                                clearHistory = true;
                            }

                            if (!clearType["2"].ToBool())
                            {
                                clearCache = true;
                                clearCookie = true;
                            }

                            if (!clearType["3"].ToBool())
                            {
                                clearHistory = true;
                            }

                            if (!clearType["4"].ToBool())
                            {
                                clearHistory = true;
                            }

                            if (!clearType["5"].ToBool())
                            {
                                clearHistory = true;
                            }

                            starInfo.clearTypes = clearType;
                            starInfo.clear_history = clearHistory.ToBool();
                            starInfo.clear_cache = clearCache.ToBool();
                            starInfo.clear_cookie = clearCookie.ToBool();
                            // Keys "0" to "5" are rewritten in clearType itself to 1 or 0.
                            // clearType is the same object stored on the start info and shared by
                            // every iteration.
                            clearType["0"] = (clearType["0"].ToBool() ? 1 : 0);
                            clearType["1"] = (clearType["1"].ToBool() ? 1 : 0);
                            clearType["2"] = (clearType["2"].ToBool() ? 1 : 0);
                            clearType["3"] = (clearType["3"].ToBool() ? 1 : 0);
                            clearType["4"] = (clearType["4"].ToBool() ? 1 : 0);
                            clearType["5"] = (clearType["5"].ToBool() ? 1 : 0);
                            // Joins the values of every property of clearType in order, including
                            // keys such as history and cache. For example, values 1, 0 and 1 give
                            // "101".
                            starInfo.clearUserDataString = string.Join("", clearType.Properties().Select((JProperty it) => it.Value.ToStr()));
                            clearOptions.S2 = true;
                            CloseWebBrowserTaskSync(browserId.ToInt().ToStr(), delegate (IBrowserDataProvider dataProvider)
                            {
                                if (dataProvider != null)
                                {
                                    dataProvider.Profile.UpdateCloseMode(2);
                                    BrowserManageProgressModel.closeBrowser(dataProvider.Profile, 2);
                                }
                            });
                        }
                    }
                }
            });
            if (parallelLoopResult.IsCompleted && !TaskHelpers.IsExitting)
            {
                statusCode = "1";
                TaskHelpers.RunSync("_28");
                return true;
            }

            statusCode = "2";
            TaskHelpers.RunSync("_30");
            return false;
        }

        /// <summary>
        /// Takes a string[] boxed as object because it is started from a Task delegate. Age limits:
        /// files in DownloadFolderName 30 days, UpdateFolderName 7 days, "1.*.zip" in UserDataRoot 7 days, TempFolderName 7 days, files one level
        /// below UserDataRoot 30 days, the crash paths passed in 30 days since last access, loose files in
        /// UserDataRoot 15 days. Math.Abs means a timestamp that far in the future also counts as old.
        /// </summary>
        static private void DelteUserDataDir(object userDataPath)
        {
            // Only the crash-path loop catches its own errors. An exception in any other step ends
            // the method, and the remaining steps do not run.
            string[] array = (string[])userDataPath;
            string path = Path.Combine(SuperBrowserAppInfo.UserDataRoot, SuperBrowserAppInfo.DownloadFolderName);
            string[] files = Directory.GetFiles(path);
            foreach (string path2 in files)
            {
                // Directory.GetLastWriteTime also accepts a file path and returns that file's last
                // write time.
                DateTime dateTime = Directory.GetLastWriteTime(path2);
                // Example: a file written 45 days ago, or dated 45 days ahead, has an absolute age
                // of 45 days and is deleted.
                if (Math.Abs(DateTime.Now.Subtract(dateTime).TotalDays) >= 30.0)
                {
                    FileHelpers.DeleteFile(path2);
                }
            }

            string path3 = Path.Combine(SuperBrowserAppInfo.UserDataRoot, SuperBrowserAppInfo.UpdateFolderName);
            string[] files2 = Directory.GetFiles(path3);
            foreach (string path4 in files2)
            {
                DateTime dateTime2 = Directory.GetLastWriteTime(path4);
                if (Math.Abs(DateTime.Now.Subtract(dateTime2).TotalDays) >= 7.0)
                {
                    FileHelpers.DeleteFile(path4);
                }
            }

            // The pattern matches names such as 1.2.zip. Only those whose file name starts with
            // "1." are aged out.
            string[] files3 = Directory.GetFiles(SuperBrowserAppInfo.UserDataRoot, "*.*.zip");
            foreach (string path5 in files3)
            {
                if (FileHelpers.GetFileNameByPath(path5).StartsWith("1."))
                {
                    DateTime dateTime3 = Directory.GetLastWriteTime(path5);
                    if (Math.Abs(DateTime.Now.Subtract(dateTime3).TotalDays) >= 7.0)
                    {
                        FileHelpers.DeleteFile(path5);
                    }
                }
            }

            string path6 = Path.Combine(SuperBrowserAppInfo.UserDataRoot, SuperBrowserAppInfo.TempFolderName);
            string[] files4 = Directory.GetFiles(path6);
            foreach (string path7 in files4)
            {
                DateTime dateTime4 = Directory.GetLastWriteTime(path7);
                if (Math.Abs(DateTime.Now.Subtract(dateTime4).TotalDays) >= 7.0)
                {
                    FileHelpers.DeleteFile(path7);
                }
            }

            // Each direct subfolder of UserDataRoot loses its top-level files older than 30 days.
            // It is deleted when it ends up with no files and no subfolders. Files in deeper
            // folders are not checked.
            string[] directories = Directory.GetDirectories(SuperBrowserAppInfo.UserDataRoot);
            foreach (string path8 in directories)
            {
                string[] files5 = Directory.GetFiles(path8);
                foreach (string path9 in files5)
                {
                    DateTime dateTime5 = Directory.GetLastWriteTime(path9);
                    if (Math.Abs(DateTime.Now.Subtract(dateTime5).TotalDays) >= 30.0)
                    {
                        FileHelpers.DeleteFile(path9);
                    }
                }

                if (Directory.Exists(path8) && Directory.GetFiles(path8).Length == 0 && Directory.GetDirectories(path8).Length == 0)
                {
                    Directory.Delete(path8);
                }
            }

            string[] crashPaths = array;
            foreach (string path10 in crashPaths)
            {
                try
                {
                    // Crash paths are aged by last access time rather than last write time.
                    // Directory.Delete with true removes a folder together with its contents.
                    DateTime dateTime6 = Directory.GetLastAccessTime(path10);
                    if (Math.Abs(DateTime.Now.Subtract(dateTime6).TotalDays) >= 30.0)
                    {
                        Directory.Delete(path10, true);
                    }
                }
                catch (Exception ex) when (ex is UnauthorizedAccessException || ex is IOException)
                {
                    LogHelpers.Exception(LogType.File | LogType.Screen).Source("TaskManageModel::Init").Message("清理文件夹失败 " + ex.Message).LogFile(REBundle.GetAssemblyName())
                        .Print();
                }
            }

            // Loose files directly in UserDataRoot use a 15-day limit.
            string[] files6 = Directory.GetFiles(SuperBrowserAppInfo.UserDataRoot);
            foreach (string path11 in files6)
            {
                DateTime dateTime7 = Directory.GetLastWriteTime(path11);
                if (Math.Abs(DateTime.Now.Subtract(dateTime7).TotalDays) >= 15.0)
                {
                    FileHelpers.DeleteFile(path11);
                }
            }
        }

        // 关闭所有浏览器
        public static void CloseAllWebBrowser(int exitedState, bool? isEnableVpn = default(bool?), string filterBrowserId = null)
        {
            // A null isEnableVpn closes every registered browser, false closes all except
            // filterBrowserId, and true closes only browsers whose VPNUnique belongs to a service
            // listed by ServiceManager. Unless exitedState is 9, background tasks then wait for
            // open tasks to end and handle the websocket service.
            BrowserProgress.BrowserProfile[] array = null;
            lock (sBrowserProfileList)
            {
                array = sBrowserProfileList.ToArray();
            }

            // With isEnableVpn false and a blank filter, every browser stays in the list.
            if (isEnableVpn == false)
            {
                if (!filterBrowserId.IsNullOrWhiteSpace())
                {
                    array = array.Where((BrowserProgress.BrowserProfile it) => it.BrowserId != filterBrowserId).ToArray();
                }
            }
            else if (isEnableVpn == true)
            {
                // Each service adds its own profiles, so the browsers of every VPN are closed.
                BrowserProgress.BrowserProfile[] source = array;
                array = new BrowserProgress.BrowserProfile[0];
                ServiceManager.EachService(delegate (string v, VPNProfile s)
                {
                    array = array.Concat(source.Where((BrowserProgress.BrowserProfile it) => it?.VPNUnique == v)).ToArray();
                });
            }

            BrowserProgress.BrowserProfile[] profiles = array;
            foreach (BrowserProgress.BrowserProfile browserProfile in profiles)
            {
                // Each id gets a permission call and a close with this exitedState. The action
                // receives the first registered provider of the id, which is not necessarily this
                // profile.
                DBManageModel.OperationModifyPermission(true, out _, browserProfile.BrowserId);
                CloseWebBrowserTaskSync(browserProfile.BrowserId, delegate (IBrowserDataProvider dataProvider)
                {
                    if (dataProvider != null)
                    {
                        dataProvider.Profile.UpdateCloseMode(exitedState);
                        BrowserManageProgressModel.closeBrowser(dataProvider.Profile, 0);
                    }
                });
            }

            // Exit state 9 returns right after queuing the closes, skipping the waits, the service
            // handling and the exchange close.
            if (exitedState == 9)
            {
                return;
            }

            List<Task<bool>> list = new List<Task<bool>>();
            // Builds one task per service key, or a single task with the interior key or a null
            // key. Each task first waits for queued opens to exit.
            Action<string, VPNProfile> action = delegate (string item, VPNProfile service)
             {
                 Task<bool> item2 = TaskHelpers.RunInThread("_40", delegate
                 {
                     WaitAndClearBrowserOpenTaskExit();
                     // In VPN mode the service is removed. If no service is still started, or the
                     // default service has no websocket server, an interior service is started and
                     // given a second to come up. A start failure shows a message box and the task
                     // returns false.
                     if (isEnableVpn == true)
                     {
                         ServiceManager.RemoveService(item);
                         WebSocketServer webSocketServer = null;
                         if (ServiceManager.AllServices().Any((VPNProfile it) => it.IsStart))
                         {
                             webSocketServer = ServiceManager.GetService(ServiceManager.DefServiceKey)?.WebsocketServer;
                         }

                         if (webSocketServer == null)
                         {
                             try
                             {
                                 webSocketServer = ServiceManager.StartService("interior", null);
                                 if (webSocketServer == null)
                                 {
                                     return false;
                                 }

                                 Thread.Sleep(1000);
                             }
                             catch (Exception ex)
                             {
                                 LogHelpers.Info().Source("TaskManageModel::StartWorkbenchProcess").Message($"衍生浏览器任务队列开启失败 {ex.Message}").Print();
                                 MessageBox.Show($"衍生浏览器任务队列开启失败 {ex.Message}");
                                 return false;
                             }
                         }
                     }
                     else if (ExchangeManageModel.Handle != IntPtr.Zero && ExchangeManageModel.aQP)
                     {
                         // Outside VPN mode, a non-zero exchange handle with aQP set adds a
                         // two-second pause.
                         Thread.Sleep(2000);
                     }

                     return true;
                 });
                 list.Add(item2);
             };
            if (isEnableVpn == true)
            {
                ServiceManager.EachService(action);
            }
            else if (isEnableVpn == false)
            {
                // With isEnableVpn false the key is "interior" plus the MD5 of this process id,
                // all lower-cased. With null the key is null.
                action(("interior" + FileHelpers.MD5Encrypt(Process.GetCurrentProcess().Id.ToStr())).ToLower(), null);
            }
            else
            {
                action(null, null);
            }

            // The interior service is removed right after the tasks are started, not after they
            // finish.
            ServiceManager.RemoveService("interior");
            // The tasks get 10 seconds in total. Only when that time runs out is each task awaited
            // separately, and each one that ends with true closes the exchange with the Kill exit
            // code.
            TaskHelpers.Run(new Action(() =>
            {
                if (!Task.WaitAll(list.ToArray(), 10000))
                {
                    foreach (Task<bool> t in list)
                    {
                        Task.Run(delegate
                        {
                            t.Wait();
                            if (t.IsCompleted && t.Result)
                            {
                                // exitedState is a captured parameter, so this assignment also
                                // changes the value the other callbacks see.
                                exitedState = (int)BrowserCustomExitCode.Kill;
                                LogHelpers.Info().Message("close exchange node => " + exitedState).Print();
                                ExchangeManageModel.ExchangeClose(exitedState);
                            }
                        });
                    }
                }

                LogHelpers.Info().Message("end close exchange node").Print();
            }));
        }

        // 设置浏览器关闭告警
        static public void SetBrowserCloseAlert(bool status, string exclude = null)
        {
            // Acts on registered browsers at status 2 that are not excluded, have a live process,
            // and are either non-Standard or embedded. Turning the alert off always applies, but
            // turning it on is skipped for a browser that still has entries in the cached
            // pageAlert data.
            EachProgressProfile(delegate (BrowserProgress.BrowserProfile process)
            {
                if ((process.RunningBrowserType != (int)BrowserTypeEnum.Standard || process.EmbedBrowserHandle != IntPtr.Zero) && process.Status == 2 && process.BrowserId != exclude && Process.GetProcesses().Any((Process it) => it.Id == process.Pid))
                {
                    int alertCount = SettingManageModel.CacheData.Data.Get<Dictionary<string, JObject>>("pageAlert").Values.Count((JObject it) => it["BrowserId"].ToStr() == process.BrowserId);
                    if (!status || alertCount <= 0)
                    {
                        WindowManageModel.SetPrintAlert(process.MainWindowHandle, status);
                    }
                }
            });
        }

        // 通过窗口句柄发送消息到浏览器对于进程
        static public void SendMessageToAllClient(JObject msgInfo)
        {
            // Broadcasts to every provider, then calls OnBroadcastDone(null) once after the loop.
            IBrowserDataProvider[] browserDataProvider = BrowserClassifyUtil.GetBrowserDataProvider(null, true);
            foreach (IBrowserDataProvider dataProvider in browserDataProvider)
            {
                SendMessageToClient(dataProvider, msgInfo);
            }

            BrowserManageProgressModel.OnBroadcastDone(null);
        }

        // 通过窗口句柄发送消息到浏览器对于进程
        static public void SendMessageToClient(IBrowserDataProvider dataProvider, JObject msgInfo, string tag = null)
        {
            // A null provider or profile sends nothing. An untagged message tries the injected
            // socket first and stops there if that succeeds. Otherwise it goes through the window
            // handle, tagged with the given tag or this process id, and nothing is sent when that
            // handle is zero.
            if (dataProvider == null || dataProvider.Profile == null)
            {
                return;
            }

            // 先根据注入socket发送到插件中
            BrowserProgress.BrowserProfile browserProfile = BrowserManageProgressModel.FindBrowserProfile(dataProvider);
            if (browserProfile != null && tag == null && CefProcessMsgScriptManage.SendThroughInjectedSocket(browserProfile.BrowserId, browserProfile.InjectedSocketPort, browserProfile.InjectedSocketKey, dataProvider.Profile.CoreType, msgInfo))
            {
                return;
            }

            // SuperBrowserCefApp.awE is called with the numeric id and duplicate before the
            // window-handle path is tried.
            SuperBrowserCefApp.awE(dataProvider.Profile.BrowserId.ToInt(), dataProvider.Profile.Duplicate);
            if (IntPtr.Zero != dataProvider.Profile.CefExt_ProcessCdefHandle)
            {
                if (string.IsNullOrEmpty(tag))
                {
                    tag = Process.GetCurrentProcess().Id.ToStr();
                }

                ChildMsg msg = ChildMsg.CreateRequest(tag, msgInfo);
                WindowManageModel.SendMessageToClient(dataProvider.Profile.CefExt_ProcessCdefHandle, msg);
            }
        }

        /// <summary>
        /// Every handler is empty, so logins and logouts passed to this observer cause no action.
        /// </summary>
        private class LoginObserver : IUserObserver
        {
            public void OnLogin(JObject result)
            {
            }

            public void OnLogout(string userId, string type, string msg)
            {
            }

            public void OnPreLogout(string userId, string info)
            {
            }
        }

        /// <summary>
        /// Every handler is empty, so the calls made on sInteriorBrowserObserver during launch
        /// cleanup and batch clearing have no effect.
        /// </summary>
        private class InteriorBrowserObserver : IBrowserObserver
        {
            public void OnOpenSucceedBrowser(IBrowserDataProvider dataProvider)
            {
            }

            public void OnOpenFailureBrowser(IBrowserDataProvider dataProvider, int state, string msg, string netstate)
            {
            }

            private void OpenBorwserRecoder(IBrowserDataProvider dataProvider, bool isSuccess, int state = 0, string failReason = "")
            {
            }

            public void OnRunningBrowser(IBrowserDataProvider dataProvider, int mode, int progress)
            {
            }

            public void OnCloseBrowser(IBrowserDataProvider dataProvider, int state)
            {
            }

            public void OnBrowserEnvironmentFinish(IBrowserDataProvider dataProvider, string arguments, int debuggingPort)
            {
            }

            public void OnActivat(IBrowserDataProvider dataProvider)
            {
            }
        }
    }
}
