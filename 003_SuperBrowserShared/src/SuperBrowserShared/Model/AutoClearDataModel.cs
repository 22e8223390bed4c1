/*
 * Keeps the browser cache root within a size limit and an age policy, and offers one-off cleanup
 * of provider-supplied browser data and of a temporary download folder. The static constructor
 * starts a loop that runs once a minute. While the browser is open and the settings page is
 * hidden, each pass calls AutoClearBrowserUserDataOnce under a lock. That pass chooses either a
 * size-triggered clear or a clear in the early-morning window. Both go through AutoClearTask,
 * which deletes entries via AutoClearData, then raises the size limit if the cache is still too
 * big and removes expired profile directories. The shared static state is time_clear, cachePaths
 * and dayDic.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using SuperBrowserShared.Util;
using SuperBrowserShared.Notice;
using MessageType = NoticeShared.MessageType;
using SuperBrowserCommonShared.Helpers;
using SuperBrowserCommonShared.Browser;
using System.Threading.Tasks;
using static SuperBrowserCommonShared.Browser.BrowserProgress;
using System.Runtime.CompilerServices;
using System.Runtime;

namespace SuperBrowserShared.Model
{
    public class AutoClearDataModel
    {
        private static readonly String TAG = "AutoClearDataModel";
        /// <summary>
        /// Serializes the timer's passes with Reset, since both touch time_clear while holding it.
        /// </summary>
        private static readonly Object sAutoClearBrowserUserDataLock = new Object();
        /// <summary>
        /// One-shot switch for AutoClearTempDownloadCache. It starts true, and that method sets it
        /// false at the end of its first run, so later calls return at once.
        /// </summary>
        private static bool IsDoAutoClearTempDownloadCache = true;

        /// <summary>
        /// Guards IsDoAutoClearTempDownloadCache and the temp download scan, so two callers cannot
        /// both pass the flag check.
        /// </summary>
        private static readonly Object sAutoClearTempDownloadCacheLock = new Object();

        /// <summary>
        /// Directories AutoClearData is currently working on. If a path is already listed, a second
        /// call for it only logs and skips.
        /// </summary>
        private static List<string> cachePaths = new List<string>();

        /// <summary>
        /// Language codes read once at type initialization from the NEW_SETTING JSON. Notice turns
        /// this one into the message title, and the other two supply the description text and the
        /// button text.
        /// </summary>
        private static string cacheChangeSettingPage = (string)JControlHelpers.GetJSonValue
                (NewSettingHelper.NEW_SETTING, "close_auto_clear");
        private static string cacheClearSettingPage = (string)JControlHelpers.GetJSonValue
                (NewSettingHelper.NEW_SETTING, "close_clear_descriptions");
        private static string cacheSettingPage = (string)JControlHelpers.GetJSonValue
                (NewSettingHelper.NEW_SETTING, "close_browser");

        /// <summary>
        /// Maps clear-day counts to whether the reminder for that count was sent. SortedList keeps
        /// keys ascending, so the smallest count is tested first. While it is empty, the time-based
        /// branch does nothing.
        /// </summary>
        private static SortedList<double, bool> dayDic = new SortedList<double, bool>();

        /// <summary>
        /// Ticks of the last time-based clear, which is 0 until one runs or after Reset.
        /// AutoClearData also uses it as a cutoff, so with 0 no directory passes its last-access
        /// check.
        /// </summary>
        private static long time_clear = 0;

        /// <summary>
        /// Thin pass-through to DirectoryHelper.ClearHistoryDirectory, used by
        /// AutoClearTempDownloadCache for the tmp folder and the Widevine cache.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AutoClearCacheData(string path, long maxSize, string filtration,
            Action<String, String> deleletAction)
        {
            DirectoryHelper.ClearHistoryDirectory(path, maxSize, filtration, deleletAction);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static AutoClearDataModel()
        {
            // Starts the background loop on first use of the type. Each pass holds
            // sAutoClearBrowserUserDataLock so it cannot interleave with Reset.
            TaskHelpers.RunLoop(() =>
            {
                if (GlobalSetting.BrowserOpened && !GlobalSetting.IsShowSettingPage)
                {
                    lock (sAutoClearBrowserUserDataLock)
                    {
                        AutoClearBrowserUserDataOnce();
                    }
                }

                // The returned value is the wait before the next pass (0 would be the loop's 10 ms floor).
                return 60000;
            }, 60000, "", true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Task AutoClearBrowserUserData(IBrowserDataProvider dataProvider)
        {
            // Runs on a worker thread, so the provider getters and the cleanup execute off the
            // caller's thread, and any exception ends up in the returned Task.
            return Task.Run(() =>
            {
                // Eighteen data locations from the provider are collected into one list and handed
                // to TemDataCleanTask in a single synchronous call.
                var list = new List<string> {
                            dataProvider.GetCachePath(),
                            dataProvider.GetCookiePath(),
                            dataProvider.GetHistoryNewPath(),
                            dataProvider.GetLocalStoragePath(),
                            dataProvider.GetSessionStoragePath(),
                            dataProvider.GetThirdPartCookiePath(),
                            dataProvider.GetHostChromePath(),
                            dataProvider.GetAppCachePath(),
                            dataProvider.GetGpuCachePath(),
                            dataProvider.GetSavingsCachePath(),
                            dataProvider.GetSaveImgPath(),
                            dataProvider.GetWebSqlCachePath(),
                            dataProvider.GetMediaCachePath(),
                            dataProvider.GetDeliLogPath(),
                            dataProvider.GetGPUPath(),
                            dataProvider.GetBlobPath(),
                            dataProvider.GetTrashPath(),
                            dataProvider.GetErrorLogPath()
                };
                // The BrowserProfile instance is disposed as soon as the cleanup returns or
                // throws.
                using (var monitor = new BrowserProfile())
                {
                    TemDataCleanTask.CleanTempCacheSync(list, true);
                }
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Reset()
        {
            lock (sAutoClearBrowserUserDataLock)
            {
                // Zeroing time_clear makes the next eligible time-window pass see an elapsed span
                // larger than any day limit, so that pass clears at once.
                time_clear = 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AutoClearBrowserUserDataOnce()
        {
            string browserCachePath = AppSettings.Settings.BrowserCachePath;
            
            long maxSize = AppSettings.Settings.MaxCacheUseSize;

            // Size trigger: bytes are truncated to whole MB before comparing, e.g. 524,812,288
            // bytes is 500 MB, which meets a limit of 500. A MaxCacheUseSize of 0 or less disables
            // this branch.
            if (maxSize > 0 && DirectoryHelper.GetDirectoryLength(browserCachePath) / (1024 * 1024) >= maxSize)
            {
                AutoClearTask(browserCachePath);
            }
            else if (AppSettings.Settings.AutoClearDay <= 0)
            {
                // Without a size overflow, an AutoClearDay of 0 or less turns off time-based
                // clearing.
                return;
            }
            else
            {
                DateTime now = DateTime.Now;
                //时间在清晨2-4点
                TimeSpan timeSpan = DateTime.Now - UsageRecord.LastClose;
                // Acts only in hours 2, 3 and 4 (02:00 to 04:59 local), only when dayDic has
                // entries, and only when UsageRecord's last close is more than 23 hours ago.
                if ((now.Hour >= 2 && now.Hour <= 4)
                    && dayDic.Count > 0 && timeSpan.TotalHours > 23)
                {
                    foreach (KeyValuePair<double, bool> kvPair in AutoClearDataModel.dayDic)
                    {
                        // A positive key makes GetClearDayTime convert days to ms without the
                        // reminder logic. E.g. key 7 gives 604,800,000 ms, or 6,048,000,000,000
                        // ticks, so a clear runs once 7 days have passed since time_clear. Only
                        // the first qualifying key acts.
                        if ((DateTime.Now.Ticks - AutoClearDataModel.time_clear) > GetClearDayTime(kvPair.Key) * TimeSpan.TicksPerMillisecond)
                        {
                            // Set before the clear, so AutoClearData treats every profile
                            // directory last accessed before this moment as eligible.
                            time_clear = DateTime.Now.Ticks;
                            AutoClearTask(browserCachePath);
                            break;
                        }
                    }
                }
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AutoClearTask(Object paths)
        {
            long size = DirectoryHelper.GetDirectoryLength(AppSettings.Settings.BrowserCachePath);
            // The one-argument AutoClearData always returns true, so this is true exactly when the
            // cache size in MB is at least MaxCacheSize. Only then are the limit revisited and
            // expired profiles removed.
            if (AutoClearDataModel.AutoClearData(paths, size))
            {
                ReCheckSize();
                ClearExpiredBrowserDir();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ReCheckSize()
        {
            // Measured after deletion, so this is the size left over.
            long oldSize = DirectoryHelper.GetDirectoryLength(AppSettings.Settings.BrowserCachePath);
            long newSize = oldSize / (1024 * 1024);
            long useSize = AppSettings.Settings.MaxCacheUseSize;
            // If what remains still reaches MaxCacheUseSize, the limit is rebuilt from 1.2 times
            // the remaining byte count via CountMBFloor. The size trigger compares the same MB
            // figure to this setting, so it stops matching while the new limit exceeds the current
            // size.
            if (useSize > 0 && newSize >= useSize)
            {
                AppSettings.Settings.MaxCacheUseSize = DataTypeUtils.CountMBFloor(oldSize * 1.2f);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ClearExpiredBrowserDir()
        {
            string rootPath = AppSettings.Settings.BrowserCachePath;
            List<String> paths = DirectoryHelper.GetProfileList(rootPath);
            foreach (string p in paths)
            {
                // A profile is deleted only if its browser key file exists and IsChromeExpired
                // reports it for the current manifest version. Profiles without that file are left
                // alone.
                string browserKeyPath = p + FileExtension.FILE_PREFIX + FileProgressKey.BROWSER_KEY_NAME;
                if (File.Exists(browserKeyPath))
                {
                    if (FileHelpers.IsChromeExpired(browserKeyPath, BrowserManifestVersion.Version))
                    {
                        DirectoryHelper.DeleteDirectory(p);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool AutoClearData(Object paths, long expected)
        {
            long size = expected;
            // Bytes become MB by integer division and are compared with MaxCacheSize, a separate
            // setting from MaxCacheUseSize.
            size = size / 1024 / 1024;
            if (size >= AppSettings.Settings.MaxCacheSize)
            {
                return AutoClearData(paths);
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool AutoClearData(Object paths)
        {
            // Non-string arguments and missing directories fall through to return true without
            // deleting anything.
            if (paths is string)
            {
                string path = (string)paths;
                if (Directory.Exists(path))
                {
                    if (cachePaths.Contains(path))
                    {
                        SilentLogger.Trace(TAG, "AutoClearData has already exists");
                    }
                    else
                    {
                        cachePaths.Add(path);
                        try
                        {
                            double clearDay = 0;
                            if (AppSettings.Settings.AutoClearDay >= 1)
                            {
                                // GetClearDayTime returns ms, so dividing by one day of ms gives
                                // back AutoClearDay (7 stays 7). The call may also send the
                                // reminder notice. Below 1, clearDay stays 0.
                                clearDay = GetClearDayTime() / (24 * 60 * 60 * 1000);
                            }
                            // Only the direct children of path are listed. Subdirectories are
                            // handled by the branches below or by a recursive call.
                            foreach (string fileOrDirectory in Directory.EnumerateFileSystemEntries(path))
                            {
                                SilentLogger.Trace(TAG, "enumerateFileSystemEntries:: " + fileOrDirectory);

                                if (File.Exists(fileOrDirectory))
                                {
                                    TaskHelpers.ExecuteAsync(DirectoryHelper.RemoveReadOnlyFlag, fileOrDirectory);
                                    // Plain files at this level are deleted without retry. A
                                    // failure throws to the catch below and ends the scan of this
                                    // directory.
                                    File.Delete(fileOrDirectory);
                                }
                                else if (Directory.Exists(fileOrDirectory))
                                {
                                    string filePath = fileOrDirectory;
                                    string fileOrDirectoryName = Path.GetFileName(fileOrDirectory);
                                    // Directories whose names start with the temp-cache prefix,
                                    // ignoring case, are removed through the retry helper. Its
                                    // callback logs each failed try and the final result.
                                    if (fileOrDirectoryName.startWithIgnoreCase(BrowserProgressKey.CACHE_TEMP_KEY))
                                    {
                                        DeleteRetryHelper.PerformActionWithRetries(() =>
                                        {
                                            DirectoryHelper.DeleteDirectory(filePath);
                                        }, 2, 2000,

                                        (count, isEnd) =>
                                        {
                                            if (isEnd)
                                            {
                                                SilentLogger.Trace(TAG, $"auto clear task: delete file {filePath} done with count {count}");
                                            }
                                            else
                                            {
                                                SilentLogger.Trace(TAG, $"auto clear task: delete file {filePath} failed with retry count {count}");
                                            }
                                        });
                                    }
                                    else if (!fileOrDirectoryName.startWithIgnoreCase(BrowserProgressKey.UUID_KEY) && !FileHelpers.IsAppCreatedDir(fileOrDirectoryName))
                                    {
                                        SilentLogger.Trace(TAG, $"auto clear task: delete file not relative with browser files: {fileOrDirectoryName}");
                                        DeleteRetryHelper.PerformActionWithRetries(() =>
                                        {
                                            DirectoryHelper.DeleteEntireDirectory(filePath);
                                        }, 2, 2000,

                                        (count, isEnd) =>
                                        {
                                            if (isEnd)
                                            {
                                                SilentLogger.Trace(TAG, $"auto clear task: delete file done with count {count}");
                                            }
                                            else
                                            {
                                                SilentLogger.Trace(TAG, $"auto clear task: delete file failed with retry count {count}");
                                            }
                                        });
                                    }
                                    else
                                    {
                                        DirectoryInfo directoryInfo = new DirectoryInfo(fileOrDirectory);

                                        // Size before any deletion, compared further down to tell
                                        // whether anything was removed.
                                        long directoryLength = DirectoryHelper.GetDirectoryLength(fileOrDirectory);

                                        // Files inside are examined only when the directory was
                                        // last accessed before time_clear.
                                        if (directoryInfo.LastAccessTime.Ticks < AutoClearDataModel.time_clear)
                                        {
                                            DirectoryHelper.EnumerateFileSystemInfos(directoryInfo, (file, bufferSize) =>
                                            {
                                                long ticks = file.LastAccessTime.Ticks;
                                                // Whole days between the file's last access and now
                                                // minus clearDay. Ticks / 1000 / 1000 / 10 gives
                                                // seconds, then / 86,400 gives days, all in long
                                                // arithmetic. With clearDay 7, a file accessed 20
                                                // days ago gives 13 and is deleted; one accessed 10
                                                // days ago gives 3 and stays.
                                                double spanDay = (DateTime.Now.AddDays(clearDay * -1).Ticks - ticks) / 1000 / 1000 / 10 / (60 * 60 * 24);
                                                // With AutoClearDay 0, clearDay is 0 and every file
                                                // is deleted regardless of age.
                                                if (AppSettings.Settings.AutoClearDay == 0 || spanDay > clearDay)
                                                {
                                                    SilentLogger.Trace(TAG, $"enumerateFileSystemEntries:: {bufferSize} {file.FullName}, {spanDay} {clearDay}");

                                                    TaskHelpers.ExecuteAsync(DirectoryHelper.RemoveReadOnlyFlag, file.FullName);
                                                    DeleteRetryHelper.PerformActionWithRetries(() =>
                                                    {
                                                        File.Delete(file.FullName);
                                                    }, 2, 2000,

                                                    (count, isEnd) =>
                                                    {
                                                        if (isEnd)
                                                        {
                                                            SilentLogger.Trace(TAG, $"auto clear task: File.Delete {file.FullName} done with count {count}");
                                                        }
                                                        else
                                                        {
                                                            SilentLogger.Trace(TAG, $"auto clear task: File.Delete {file.FullName} failed with retry count {count}");
                                                        }
                                                    });

                                                    // The callback returns true for a deleted file and
                                                    // false for a kept one.
                                                    return true;
                                                }
                                                return false;
                                            });
                                        }

                                        // The directory is descended into when it was eligible by
                                        // access time or shrank. The parent is first dropped from
                                        // cachePaths. The recursive call always returns true, so
                                        // the loop here ends after the first descent.
                                        if (directoryInfo.LastAccessTime.Ticks < AutoClearDataModel.time_clear
                                            || DirectoryHelper.GetDirectoryLength(fileOrDirectory) < directoryLength)
                                        {
                                            SilentLogger.Trace(TAG, "file " + fileOrDirectory + "delete continue");
                                            SilentLogger.Trace(TAG, "AutoClearData delete directory " + directoryLength);
                                            cachePaths.Remove(path);
                                            if (AutoClearData(fileOrDirectory))
                                            {
                                                return true;
                                            }
                                        }
                                        else if (File.Exists(fileOrDirectory))
                                        {
                                            TaskHelpers.ExecuteAsync(DirectoryHelper.RemoveReadOnlyFlag, fileOrDirectory);
                                            DeleteRetryHelper.PerformActionWithRetries(() =>
                                            {
                                                File.Delete(fileOrDirectory);
                                            }, 2, 2000,

                                            (count, isEnd) =>
                                            {
                                                if (isEnd)
                                                {
                                                    SilentLogger.Trace(TAG, $"auto clear task: File.Delete {fileOrDirectory} done with count {count}");
                                                }
                                                else
                                                {
                                                    SilentLogger.Trace(TAG, $"auto clear task: File.Delete {fileOrDirectory} failed with retry count {count}");
                                                }
                                            });

                                        }
                                    }
                                }


                                // Called after every entry, but IsDoAutoClearTempDownloadCache
                                // makes only its first run in the process do any work.
                                AutoClearTempDownloadCache();
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception stops the scan of this directory and is only logged,
                            // and the method still returns true.
                            SilentLogger.Trace(TAG, "AutoClearData>" + ex.Message);
                        }
                        finally
                        {
                            // Removes every copy of path, since List allows duplicates, so a later
                            // call for the same directory is not skipped.
                            while (cachePaths.Contains(path))
                            {
                                cachePaths.Remove(path);
                            }
                        }
                    }
                }
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static double GetClearDayTime(double lastDay = 0)
        {
            // A positive lastDay is used as is. Otherwise the AutoClearDay setting is used and the
            // reminder logic may run.
            double clearDay = lastDay > 0 ? lastDay : AppSettings.Settings.AutoClearDay;

            if (lastDay <= 0)
            {
                // A reminder per day count is sent at most once per process. The flag is set true
                // after the first check, and only counts above 1 produce a notice.
                if (AutoClearDataModel.dayDic.ContainsKey(clearDay))
                {
                    //提醒
                    bool sendNotice = AutoClearDataModel.dayDic[(int)clearDay];
                    if (!sendNotice)
                    {
                        if (clearDay > 1)
                        {
                            string desc = LanguageDaoImpl.Init().
                                GetSingleStringByCode(AutoClearDataModel.cacheClearSettingPage);
                            // The day count goes in as the title argument and is formatted into
                            // the description text by Notice.
                            Notice((int)clearDay, desc, 1);
                        }

                        AutoClearDataModel.dayDic[clearDay] = true;
                    }
                }
            }

            // Days to milliseconds, e.g. 3 days gives 259,200,000.
            return clearDay * 24 * 60 * 60 * 1000;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Notice(Object title, Object content, Object btnText, String link = "")
        {
            string mTitle = DecryptHelper.EncryptionStringByAES
                (LanguageDaoImpl.Init().GetSingleStringByCode(AutoClearDataModel.cacheChangeSettingPage));

            // The content first passes through the AES helper, then the title argument fills its
            // {0} placeholder.
            string mContent = string.Format(DecryptHelper.EncryptionStringByAES(content.ToString()), title);

            string mBtnText = DecryptHelper.EncryptionStringByAES
                (LanguageDaoImpl.Init().GetSingleStringByCode(AutoClearDataModel.cacheSettingPage));

            // Sent to all message targets with the info icon. Clicking opens the browser settings,
            // and the time argument is 5.
            MessageDaoImpl.Init().SendMessage(new MessageUIEvent(mTitle, mContent, MessageType.MESSAGE_ALL, NoticeIcon.INFO_ICON, btnText: mBtnText, onClick: MessageDaoImpl.Init().doShowBrowserSetting, time: 5));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AutoClearTempDownloadCache()
        {
            lock (sAutoClearTempDownloadCacheLock)
            {
                if (!IsDoAutoClearTempDownloadCache)
                {
                    return;
                }

                string subPath = ConfigPathHelper.ConfigFilePath() + @"\tmp";
                // The tmp path under the config folder passes through the AES helper before the
                // existence check. That result is what gets measured and cleared.
                string path = DecryptHelper.EncryptionStringByAES(subPath);

                if (Directory.Exists(path))
                {
                    long downloadSize = 0;
                    try
                    {
                        // Sizes are summed in the enumeration callback. If the walk throws, the
                        // error is logged and the total gathered so far is used.
                        DirectoryHelper.EnumerateFileSystemInfos(new DirectoryInfo(path), (file, bufferSize) =>
                        {
                            downloadSize += bufferSize;
                        });
                    }
                    catch (Exception ex)
                    {
                        SilentLogger.Debug(TAG, ex);
                    }
                    // Integer division truncates to whole GB. With DownLoadCacheSize 4, 4.9 GB
                    // counts as 4 and does not clear, while 5.0 GB does.
                    long downloadSizeGB = (downloadSize / (1024 * 1024 * 1024));

                    if (downloadSizeGB > GlobalSetting.DownLoadCacheSize)
                    {
                        // The folder and the Widevine download cache derived from it are both
                        // cleared with half of DownLoadCacheSize as the size argument, the global
                        // cache filter and no delete callback.
                        AutoClearCacheData(path, GlobalSetting.DownLoadCacheSize / 2, GlobalSetting.CacheFilter, null);

                        // 加入Widevine目录DL缓存
                        string widevineDLCache = UtilHelper.GetWidevineDLCache(path);
                        if (widevineDLCache != null)
                        {
                            AutoClearCacheData(widevineDLCache, GlobalSetting.DownLoadCacheSize / 2, GlobalSetting.CacheFilter, null);
                        }
                    }
                }
                // Set even when the folder is missing or under the limit, so the check runs only
                // once per process.
                IsDoAutoClearTempDownloadCache = false;
            }
        }
    }
}
