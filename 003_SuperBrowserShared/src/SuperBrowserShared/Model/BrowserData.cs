/*
 * Locates a browser's Chromium profile folder and deletes selected files and folders from it. Each
 * clear method builds the path "<UserDataRoot>/<id>/Default" through Profile and hands it to
 * FileHelpers. The boolean results are constant rather than reflecting what was deleted.
 */
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using SuperBrowserCommonShared.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SuperBrowserShared.Model
{
    /// <summary>
    /// A profile's data on disk (Chromium layout under SuperBrowserAppInfo.UserDataRoot/&lt;id&gt;/Default).
    /// </summary>
    public static class BrowserData
    {
        private static string Profile(string browserId) => Path.Combine(SuperBrowserAppInfo.UserDataRoot, browserId, "Default");

        public static ClearUserInfoOptions CreateOptions(string browserId, bool cache, Action<string> onMessage, string tag, Action run, object state)
        {
            // Only id, cache flag, message callback and run callback are stored in the options.
            return new ClearUserInfoOptions { BrowserId = browserId, Cache = cache, OnMessage = onMessage, Run = run };
        }

        public static void ClearRecentDocumentsHistory(int browserId)
        {
        }

        public static int GetCmyChromeVersion(int browserId)
        {
            // Always returns 0.
            return 0;
        }

        public static bool Getcookies(string path, object option)
        {
            // Always returns false.
            return false;
        }

        public static bool agf(string path)
        {
            // Always returns true.
            return true;
        }

        /// <summary>
        /// Each flag selects one Chromium item: history deletes History, form deletes Web Data,
        /// cache or extendCache deletes the Cache folder, and cookie deletes Cookies. For example,
        /// history plus cookie removes just those two files. The method always returns true.
        /// </summary>
        public static bool ClearUserData(string browserId, Booleancs history, Booleancs form, Booleancs cache, string popupBlock_exCt = "", string failedload_exCt = "", string others_exCt = "", string ext = "", bool cookie = false, bool extendCache = false)
        {
            string dir = Profile(browserId);
            if (history.Value)
            {
                FileHelpers.DeleteFile(Path.Combine(dir, "History"));
            }

            if (form.Value)
            {
                FileHelpers.DeleteFile(Path.Combine(dir, "Web Data"));
            }

            if (cache.Value || extendCache)
            {
                FileHelpers.DeleteDirectory(Path.Combine(dir, "Cache"));
            }

            if (cookie)
            {
                FileHelpers.DeleteFile(Path.Combine(dir, "Cookies"));
            }

            return true;
        }

        public static bool ClearLocalStorageIndDB(string browserId, string[] keepSid, string tag)
        {
            // Removes the whole IndexedDB folder and always returns true.
            FileHelpers.DeleteDirectory(Path.Combine(Profile(browserId), "IndexedDB"));
            return true;
        }

        public static void ClearLocalStorageInfo(string browserId)
        {
            FileHelpers.DeleteDirectory(Path.Combine(Profile(browserId), "Local Storage"));
        }

        public static void ClearCacheByBrowserId(string browserId, ClearUserInfoOptions options)
        {
            FileHelpers.DeleteDirectory(Path.Combine(Profile(browserId), "Cache"));
            // The callback runs only after the cache folder has been deleted; a null options or
            // Run is skipped.
            options?.Run?.Invoke();
        }
    }
}
