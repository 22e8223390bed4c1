/*
 * Fixes the browser-count and startup limits: 50 open browsers unless MaxBrowsers is changed, two
 * concurrent starts, no reattaching and no locked profiles.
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
    /// Profile limits: how many browsers may be open, how many start at once.
    /// </summary>
    public static class ProfileManageModel
    {
        public static int MaxBrowsers { get; set; } = 50;

        // 重启后是否接回上次的浏览器（不接回：关闭仍在打开中的）
        public static bool ShouldReattachBrowsers()
        {
            return false;
        }

        public static int GetMaxBrowserCount()
        {
            // Reflects any value assigned to MaxBrowsers; it is not clamped.
            return MaxBrowsers;
        }

        public static int GetStartConcurrency()
        {
            return 2;
        }

        // 该环境是否被锁定（不能打开）
        public static bool IsLocked(string browserId, out int state)
        {
            // Always reports unlocked with state 0.
            state = 0;
            return false;
        }

        public static void Init()
        {
        }
    }
}
