/*
 * Collects timing and free-form text entries per browser id in static dictionaries and hands one
 * browser's entries to ReportCallBack as a JSON object. AddLog pairs a first call for a name
 * (start) with later calls (end) and stores the elapsed time as text through AddLogString, which
 * also holds entries added directly. Report sends that text map with a caller-made sign, and Reset
 * drops both maps for a browser. ReportCallBack must be assigned before Report is called.
 */
using System;
using System.Collections.Generic;

namespace SuperBrowserCommonShared.Helpers
{
    using Newtonsoft.Json.Linq;
    using System.Diagnostics;

    public static class OperationLogHelper
    {
        /// <summary>
        /// A fresh GUID as 32 hex digits without dashes, used as a report sign.
        /// </summary>
        public static string GetSign()
        {
            return Guid.NewGuid().ToString()
                .Replace("-", "");
        }

        class LogItem
        {
            /// <summary>
            /// In the same unit as the timestamps passed in; from AddLog's default that is
            /// Stopwatch ticks, so start 1000 and end 4500 give 3500.
            /// </summary>
            public long cost => end - start;

            /// <summary>
            /// A zero start or end counts as unset, so an entry timed from 0 is never reported.
            /// </summary>
            public bool isFull => key != null && start != 0 && end != 0;

            public object key;
            public long start;
            public long end;
        }
        /// <summary>
        /// Per browser id, the pending start and end pair for each name.
        /// </summary>
        static Dictionary<string, Dictionary<string, LogItem>> logQueue =
            new Dictionary<string, Dictionary<string, LogItem>>();

        public static readonly string defaultId = "default";
        public static string thisBrowserid = string.Empty;
        /// <summary>
        /// Per browser id, the text values that Report sends.
        /// </summary>
        static Dictionary<string, Dictionary<string, string>> logDic = new Dictionary<string, Dictionary<string, string>>();

        public static System.Action<JObject, string> ReportCallBack;

        /// <summary>
        /// Stores a wall-clock stamp under the key Name, the same key AddLog uses for its cost, so
        /// whichever of them writes last is what Report sends.
        /// </summary>
        public static void AddDebugLog(string browserid, string Name)
        {
            var time = DateTime.Now.ToString("MM-dd_HH:mm:ss:ffff");
            OperationLogHelper.AddLogString(browserid, Name, Name + " Start " + time);
        }

        public static void AddLog(string Name)
        {
            AddLog(defaultId, Name);
        }

        public static void AddLog(string browserid, string Name)
        {
            AddLog(browserid, Name, Stopwatch.GetTimestamp());
        }
        public static void AddLog(string browserid, string Name, long time)
        {
            if (string.IsNullOrEmpty(browserid))
            {
                browserid = defaultId;
            }
            if (!logQueue.ContainsKey(browserid))
            {
                logQueue[browserid] = new Dictionary<string, LogItem>();
            }

            // The first call for a name records the start; every later call moves end and logs the
            // cost again, replacing the earlier cost in AddLogString.
            if (!logQueue[browserid].ContainsKey(Name))
            {
                logQueue[browserid][Name] = new LogItem() { key = Name, start = time };
            }
            else
            {
                logQueue[browserid][Name].end = time;

                if (logQueue[browserid][Name].isFull)
                {
                    OperationLogHelper.AddLogString(browserid, logQueue[browserid][Name].key.ToString(), logQueue[browserid][Name].cost.ToString());
                }
            }
        }

        public static void AddLogString(string key,string v)
        {
            AddLogString("default", key, v);
        }

        public static void AddLogString(string browserid, string key, string v)
        {
            if (string.IsNullOrEmpty(browserid))
            {
                browserid = defaultId;
            }
            if (!logDic.ContainsKey(browserid))
            {
                logDic[browserid] = new Dictionary<string, string>();
            }
            // A key logged again for this browser keeps the latest value.
            logDic[browserid][key] = v;
        }

        public static void Reset(string browserid)
        {
            logDic.Remove(browserid);
            logQueue.Remove(browserid);
        }

        public static void Report(string browserid, string sign)
        {
            // An unknown browser id gets an empty map first, so Report still sends an empty
            // object.
            if (!logDic.ContainsKey(browserid))
                logDic[browserid] = new Dictionary<string, string>();

            Dictionary<string, string> dic = logDic[browserid];
            JObject jObject = new JObject();
            foreach (KeyValuePair<string, string> item in dic)
            {
                jObject.Add(item.Key, item.Value);
            }

            // A null ReportCallBack throws here.
            ReportCallBack(jObject,sign);

        }
    }
}
