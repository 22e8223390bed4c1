/*
 * Keeps the latest message per browser id and per LastInfoType in one static dictionary, which the
 * static constructor creates together with TAG. Each store overwrites the earlier value for that
 * pair, a read returns null when nothing is stored, and Reset drops every type for one browser.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace SuperBrowserCommonShared.Helpers
{
    public class LastErrorHelper
    {
        public enum LastInfoType
        {
            StoreOpenError, ProxyTag, CoreExitCode, NORMAL
        }
        public static readonly string TAG;
        /// <summary>
        /// Outer key is the browser id, and the inner map holds one string per info type.
        /// </summary>
        private static Dictionary<string, Dictionary<LastInfoType, string>> _lastInfo;
        /// <summary>
        /// Removing an id that has no entries changes nothing.
        /// </summary>
        public static void Reset(string browserId)
        {
            _lastInfo.Remove(browserId);
        }

        public static void StoreLastInfo(string browserid, LastInfoType lastInfoType, int code, string msg)
        {
            if (!_lastInfo.ContainsKey(browserid))
            {
                _lastInfo[browserid] = new Dictionary<LastInfoType, string>();
            }
            // For example, code 404 with msg "x" is stored as "404:x".
            _lastInfo[browserid][lastInfoType] = $"{code}:{msg}";
        }

        public static void StoreLastInfo(string browserid, LastInfoType lastInfoType, string errmsg)
        {
            if (!_lastInfo.ContainsKey(browserid))
            {
                _lastInfo[browserid] = new Dictionary<LastInfoType, string>();
            }
            _lastInfo[browserid][lastInfoType] = errmsg;
        }

        /// <summary>
        /// Returns null when either the browser id or the info type has no entry.
        /// </summary>
        public static string GetLastInfo(string browserid, LastInfoType lastInfoType)
        {
            string last = null;
            if (_lastInfo.ContainsKey(browserid))
            {
                _lastInfo[browserid].TryGetValue(lastInfoType, out last);
            }
            return last;
        }

        static LastErrorHelper()
        {
            // This evaluates to "browserid_SuperBrowserCommonShared_LastErrorHelper", since nameof
            // yields the simple namespace and class names.
            TAG = $"browserid_{nameof(SuperBrowserCommonShared)}_{nameof(LastErrorHelper)}";
            _lastInfo = new Dictionary<string, Dictionary<LastInfoType, string>>();
        }

    }
}
