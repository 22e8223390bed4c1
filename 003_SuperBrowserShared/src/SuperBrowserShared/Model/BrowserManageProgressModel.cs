/*
 * Records each open browser's state, closes browsers and collects toast codes. States live in one
 * dictionary keyed "<browserId>_<duplicate>" and guarded by a lock on itself. SaveState fills it,
 * OpenBrowserChangeStatus and CloseOpeningBorwser remove entries, and GetSavedStates exports
 * everything as JSON. CloseOpeningBorwser compares saved pids with the live process list and drops
 * profiles whose process is gone.
 */
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using SuperBrowserCommonShared.Helpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace SuperBrowserShared.Model
{
    /// <summary>
    /// Keeps the open browsers' states (state, pid, start time, start info) that the manager's poll
    /// reads back, closes browsers, and shows the manager's toasts (kept in Toasts, newest last).
    /// </summary>
    public static class BrowserManageProgressModel
    {
        /// <summary>
        /// Keyed "&lt;browserId&gt;_&lt;duplicate&gt;", so two duplicates of one browser are kept
        /// apart. All access goes through lock(sStates).
        /// </summary>
        private static readonly Dictionary<string, JObject> sStates = new Dictionary<string, JObject>();
        private static int sRestart;

        /// <summary>
        /// Writers lock on the list itself, so any reader must also lock Toasts.
        /// </summary>
        public static List<string> Toasts { get; } = new List<string>();

        public static void SaveState(BrowserProgress.BrowserProfile profile, int state)
        {
            JObject item = new JObject
            {
                ["state"] = state,
                ["start_time"] = profile.StartTime,
                ["pid"] = profile.Pid,
                ["browserId"] = profile.BrowserId,
                ["duplicate"] = profile.Duplicate,
                ["start_info"] = JObject.FromObject(profile.StarBrowseInfo),
            };
            lock (sStates)
            {
                // A later save for the same id and duplicate replaces the earlier entry instead of
                // adding another.
                sStates[$"{profile.BrowserId}_{profile.Duplicate}"] = item;
            }
        }

        // 保存的浏览器状态（JSON 数组），无则 null
        public static string GetSavedStates()
        {
            lock (sStates)
            {
                // Returns null rather than "[]" when nothing is saved; otherwise it returns all
                // entries as one JSON array in dictionary order.
                return sStates.Count == 0 ? null : new JArray(sStates.Values).ToString();
            }
        }

        public static void OpenBrowserChangeStatus(string browserId, int duplicate)
        {
            lock (sStates)
            {
                sStates.Remove($"{browserId}_{duplicate}");
            }
        }

        public static void closeBrowser(BrowserProgress.BrowserProfile profile, int mode)
        {
            LogHelpers.Info().Message($"close browser {profile.BrowserId}_{profile.Duplicate} mode {mode}").Print();
            // Does nothing when no process wrapper is attached; mode is only logged.
            profile.Process?.Close();
        }

        /// <summary>
        /// Closes what is still marked as opening but whose process is gone: the state is dropped and
        /// the profile closed.
        /// </summary>
        public static void CloseOpeningBorwser()
        {
            JObject[] states;
            lock (sStates)
            {
                // The values are copied under the lock and processed outside it, because the loop
                // removes entries. Removing while enumerating the live dictionary would throw.
                states = sStates.Values.ToArray();
            }

            foreach (JObject item in states)
            {
                int pid = item["pid"].ToInt();
                // The state is kept only for a pid above zero that still appears among running
                // processes. A pid of 0, or 4312 with no such process, falls through and the state
                // is closed.
                if (pid > 0 && Process.GetProcesses().Any(it => it.Id == pid))
                {
                    continue;
                }

                OpenBrowserChangeStatus(item["browserId"].ToStr(), item["duplicate"].ToInt());
                BrowserProgress.BrowserProfile profile = BrowserManagerModel.FindBrowserProfile(item["browserId"].ToStr(), item["duplicate"].ToInt());
                if (profile != null)
                {
                    // Marked Closed before removal, so anyone still holding the profile sees it as
                    // closed.
                    profile.Status = (short)BrowserProgress.BrowserStatus.Closed;
                    BrowserManagerModel.RemoveBrowserProfile(profile);
                }
            }
        }

        public static void SetRestart(int mode)
        {
            sRestart = mode;
        }

        public static BrowserProgress.BrowserProfile FindBrowserProfile(IBrowserDataProvider dataProvider)
        {
            return BrowserManagerModel.FindBrowserProfile(dataProvider.Profile.BrowserId, dataProvider.Profile.Duplicate);
        }

        public static void BrowerToast(string code, bool isError = false, string arg = null, string arg2 = null)
        {
            lock (Toasts)
            {
                // Only the code is kept; arg reaches the log line alone.
                Toasts.Add(code);
            }

            LogHelpers.Info().Source("toast").Message($"{code} {arg}").Print();
        }

        // VPN 用量、关闭队列变化、等待队列加入、广播结束：界面上的计数，这里没有界面
        public static void VPNUsageCountRefresh()
        {
        }

        public static void awd()
        {
        }

        public static void OnCloseQueueAdded()
        {
        }

        public static void OnCloseQueueRemoved()
        {
        }

        public static void OnWaitQueueAdded(BrowserProgress.BrowserProfile profile)
        {
        }

        public static void OnBroadcastDone(object data)
        {
        }
    }
}
