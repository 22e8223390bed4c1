/*
 * Checks that a browser profile's network exit IP matches the expected local IP, and records the
 * network facts used in that check. InitIpCheckInnfo stores the profile's original IP and may run
 * an interactive verification. CheckNetIp then snapshots the environment through
 * UpdateIpCheckInfo, which also upserts it into the `grow` table. It then posts the data to each
 * configured check service through CheckIpChange. A reported IP that differs from
 * SharedInfo.localIp saves the workspace and closes all windows. GetLocalIpInfo and
 * CheckExeBlacklist are static helpers that read the machine's interfaces and running processes.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperBrowserShared.Handler;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace SuperBrowserShared.Model
{
    /// <summary>
    /// Each instance holds per-browser check state, so one instance belongs to one browserID across
    /// its checks.
    /// </summary>
    public class BrowserEnvSafetyModel
    {
        private static readonly string TAG = "BrowserEnvSafetyModel";

        private readonly string browserID;
        /// <summary>
        /// Set only when CheckNetIp finishes without detecting a change. An "ipcheckmethod" of "no"
        /// returns early and does not set it.
        /// </summary>
        private bool isEnterStore;

        private string lastChangeIp;

        /// <summary>
        /// Assigned by InitIpCheckInnfo; until then it is null in the snapshot that CheckNetIp
        /// builds.
        /// </summary>
        private string originalIp;


        /// <summary>
        /// Rebuilt on each CheckNetIp call that gets past the early returns, so it reflects the
        /// latest snapshot plus any proxyInfo.
        /// </summary>
        public JObject ipCheckInfo;

        public BrowserEnvSafetyModel(string browserID)
        {
            this.browserID = browserID;
            lastChangeIp = "";
            isEnterStore = false;
        }

        /// <summary>
        /// Returns false only when a service reports a different IP. The null result from
        /// CheckIpChange (no service answered usably) counts as a pass, because of the `== true`
        /// comparison.
        /// </summary>
        public bool CheckNetIp(JObject msgJsonData, JObject proxyInfo, out string oldIP, out string newIP, out int? riskLevel)
        {
            oldIP = "";
            newIP = "";
            riskLevel = null;
            // Once a check has passed, later calls pass; a failed check is run again.
            if (isEnterStore) return true;
            // The setting is read on every call, so switching it away from "no" re-enables
            // checking on a later call.
            var curIPCheckMethod = JSONTool.GetString(ProfileModel.data, "cons.cur.ipcheckmethod");
            if (curIPCheckMethod == "no")
                return true;
            // The snapshot is also persisted in the database before any network check runs, so the
            // stored row is written even when the check later fails.
            ipCheckInfo = UpdateIpCheckInfo(originalIp);
            if (proxyInfo != null)
            {
                ipCheckInfo["proxyInfo"] = proxyInfo;
            }
            string cIP;
            // The URL setting is a comma-separated list, tried in order; the first usable answer
            // decides.
            if (CheckIpChange(msgJsonData.ToString(), BaseConfig.IpCheckUrl ?? @"http://ipcheck.service-a.example,http://ipcheck.service-b.example,http://ipcheck.service-c.example", out cIP) == true)
            {
                ExceptionMgr.ReportException(new Exception("net ip change " + originalIp + "=>" + cIP), LogLevel.CRITICAL, tag: TAG);
                // The workspace is saved before CloseAll so open pages are kept when the browser
                // is shut down for an IP change.
                SharedInfo.mainWinForm.SaveWorkspacePage(null, false, false);
                SharedInfo.mainWinForm.CloseAll();
                return false;
            }
            isEnterStore = true;
            return true;
        }

        private bool? CheckIpChange(string data, string url, out string changeIp)
        {
            const string FILTER_INFO = "**************";

            changeIp = "";
            // Data already containing the filter marker is not sent anywhere and counts as
            // unchanged.
            if (data.Contains(FILTER_INFO)) return false;

            var urls = url.Split(',');

            foreach (var u in urls)
            {
                // Both the payload and the local IP go out through EncryptTool; the filter marker
                // fills the remaining identifying fields.
                var postDataJson = new
                {
                    osType = "Android",
                    data1 = EncryptTool.EncryptStringWithKey(data),
                    data2 = 0, // old e
                    data3 = 0, // old Engine
                    data4 = (int)Environment.OSVersion.Platform,
                    data5 = FILTER_INFO, //deviceid
                    data6 = 0, // deviceSubType
                    data7 = 0, //frameworkVersion
                    data8 = EncryptTool.EncryptStringWithKey(SharedInfo.localIp),   //ip address
                    data9 = FILTER_INFO,
                };

                // A failed post is reported without a user tip and the loop moves to the next URL.
                var linkStatus = HttpClient.HttpPostJson(u, JsonConvert.SerializeObject(postDataJson), out var result, null, null);
                if (!linkStatus)
                {
                    ExceptionMgr.ReportException(new Exception("CheckIpChange httpPost error"), LogLevel.ERROR, tag: TAG, needTip: false, detail: new
                    {
                        browserID = browserID,
                        staySetData = data,
                        url = url,
                    });
                    continue;
                }

                var resultJson = JSONTool.Str2Json(result);

                if (resultJson == null)
                {
                    ExceptionMgr.ReportException(new Exception("CheckIpChange resultJson==null"), LogLevel.WARN, tag: TAG, needTip: false, detail: new
                    {
                        browserID = browserID,
                        staySetData = data,
                        url = url,
                    });
                    continue;
                }


                // A missing "ipaddress" becomes "", which is never treated as a change.
                var resultIp = resultJson["ipaddress"]?.ToObject<string>() ?? "";
                var riskLevel = resultJson["risklevel"]?.ToObject<int?>();
                changeIp = resultIp;
                // The comparison is an exact string match, so the same address in a different
                // textual form counts as a change.
                var isIpChange = (resultIp != "" && resultIp != SharedInfo.localIp);
                if (isIpChange)
                {
                    ExceptionMgr.ReportException(new Exception($"当前IP[{resultIp}]检测异常, 建议排查代理的相关配置 (curhostname:{JSONTool.GetString(ProfileModel.data, "cons.cur.hostname")})"), LogLevel.ERROR, tag: TAG, needTip: false, detail: new
                    {
                        browserID = browserID,
                        staySetData = data,
                        url = url,
                        localIP = SharedInfo.localIp,
                        resultIp = resultIp,
                        riskLevel = riskLevel,
                        sysIP = IpHelper.GetLocalIpv4()
                    });

                }

                // The loop returns on the first parsed response, whether or not it shows a change.
                return resultIp != "" && isIpChange;
            }
            // Reached only when no URL produced a parsed response.
            return null;
        }

        /// <summary>
        /// Returns false if any running process's main module path equals a list entry, ignoring
        /// case, and true otherwise.
        /// </summary>
        public static bool CheckExeBlacklist()
        {
            //获取所有正在运行的进程
            Process[] processes = Process.GetProcesses();

            var blacklist = new string[]
            {
                @"D:\linktestopt\HideIP.exe",@"D:\linktestopt\HideIP1.exe",@"D:\linktestopt\HideIP2.exe",@"D:\linktestopt\HideIP3.exe",@"D:\linktestopt\HideIP4.exe",@"D:\linktestopt\HideIP5.exe",@"D:\linktestopt\HideIP6.exe",@"D:\linktestopt\HideIP7.exe",@"D:\linktestopt\HideIP8.exe",
            };


            foreach (Process process in processes)
            {
                try
                {
                    // Reading MainModule can throw for processes the current user cannot inspect.
                    // The empty catch skips those processes instead of failing the whole scan.
                    var path = process.MainModule.FileName;
                    foreach (var blackItem in blacklist)
                        if (path.ToLower().Equals(blackItem.ToLower()))
                            return false;
                }
                catch
                {

                }
            }
            return true;
        }

        /// <summary>
        /// Builds the snapshot object, stores it as compact JSON under the fixed key, and returns
        /// the same JObject.
        /// </summary>
        private JObject UpdateIpCheckInfo(string originalIp)
        {
            var nowLo = SharedInfo.cpInsLoader;

            var localIpMap = GetLocalIpInfo();

            // Serializing the anonymous object and reparsing it gives a mutable JObject that
            // CheckNetIp can add proxyInfo to.
            var expressionInfo = new
            {
                timeZone = TimeZoneInfo.Local.Id,
                finalData = ProfileModel.finalData,
                defaultData = ProfileModel.defaultData,
                deviceType = SharedInfo.deviceType,
                appVersion = SharedInfo.AppVersionName,
                cpHash = nowLo?.hash,
                cpPath = nowLo?.path,
                hostToGroup = SharedInfo.ipCheckHostToGroup,
                localIp = SharedInfo.localIp,
                localIpMap = localIpMap,
                originalIp = originalIp,
                systemLocalIp = IpHelper.GetLocalIpv4(),
            };
            var info = JObject.Parse(JsonConvert.SerializeObject(expressionInfo));

            // Performs an upsert: a select finds whether the keyed row exists, then an update or
            // an insert runs with one string parameter.
            DBTool.UseDB((db) =>
            {
                var sqlite = db.sqlite;
                var command = sqlite.CreateCommand();
                command.CommandText = @"select growKey from `grow` where growKey == 'EnvStatus_IpCheckInfo' limit 1";
                command.Prepare();
                // Closed with the lambda: a reader left open keeps the database locked after its connection closes.
                using var reader = command.ExecuteReader();
                // The first command is disposed and replaced; the reader from it stays open until
                // the lambda ends.
                if (reader.Read() == true)
                {
                    command.Dispose();
                    command = sqlite.CreateCommand();
                    command.CommandText = @"update `grow` set growStr=? where growKey=='EnvStatus_IpCheckInfo'";
                    command.Parameters.Add(new System.Data.SQLite.SQLiteParameter(System.Data.DbType.String));
                }
                else
                {
                    command.Dispose();
                    command = sqlite.CreateCommand();
                    command.CommandText = @"insert into `grow` (growStr, growKey) values (?, 'EnvStatus_IpCheckInfo')";
                    command.Parameters.Add(new System.Data.SQLite.SQLiteParameter(System.Data.DbType.String));
                }
                command.Prepare();
                // Both statements have exactly one placeholder, so the last parameter is the JSON
                // value.
                command.Parameters[command.Parameters.Count - 1].Value = info.ToString(Formatting.None);
                command.ExecuteNonQuery();
                command.Dispose();
            });

            return info;

        }

        /// <summary>
        /// Returns the verification result, a one-element array holding an empty object when
        /// verification is skipped, or null if an exception is thrown.
        /// </summary>
        public JArray InitIpCheckInnfo(string originalIp, JObject proxyJson, bool isHeadless)
        {
            this.originalIp = originalIp;
            JArray ipCheckRet = new JArray();
            try
            {
                // Interactive verification runs only for non-headless browsers whose setting
                // selects "ip".
                var checkIpandHostName = isHeadless == false && JSONTool.GetString(SharedInfo.settings, "cons.cur.env.ipchecktype") == "ip";

                if (checkIpandHostName)
                {
                    // The wait event is created before the callback handle is taken from it, so
                    // the JS side can signal this specific wait.
                    using var waitEvent = SharedInfo.mainWinForm.AddWaitEvent(browserID);

                    SharedInfo.mainWinForm.InvokeOnMainThread(() =>
                    {
                        var callbackHandle = waitEvent.GetHandle();
                        Task.Run(() =>
                        {
                            // The proxy is deep-cloned so the query gets its own copy and cannot
                            // modify the caller's JObject.
                            ipCheckRet = QueryUtil.GetInfoForJS("verifyip", new JObject() { { "callbackhandle", callbackHandle } }, proxy: proxyJson?.DeepClone() as JObject);
                        });
                    });

                    // The delegate runs when the wait times out after 20. It resets the result to
                    // an empty array on the main thread.
                    waitEvent.WaitOne(() =>
                    {
                        SharedInfo.mainWinForm.InvokeOnMainThreadDelay(0, () =>
                        {
                            ipCheckRet = new JArray();
                        });
                    },
                    20);

                }

                // Skipped verification is signalled by a non-empty array, so callers can tell it
                // apart from a timed-out, empty result.
                return checkIpandHostName ? ipCheckRet : new JArray() { new JObject() };
            }
            catch (Exception e)
            {
                ExceptionMgr.ReportException(e, LogLevel.ERROR, tag: TAG);
            }
            return null;
        }

        public void OnBrowserStart(JObject proxyInfo)
        {

        }

        public void OnBrowserDispose()
        {

        }

        public void OnEnterStore()
        {

        }

        public static ConcurrentDictionary<string, int> GetLocalIpInfo()
        {
            var localIpMap = new ConcurrentDictionary<string, int>();

            try
            {
                var taskList = new List<System.Threading.Tasks.Task>();

                var addrList = new string[]
                        {
                            "www.baidu.com", "dotnetperls.com","www.sogou.com" ,"www.qq.com","www.sina.com.cn","www.163.com",
                            "www.amazon.com","www.adobe.com","www.microsoft.com",
                            "www.apple.com","www.aliyun.com","www.huaweicloud.com","www.weibo.com","www.xinhuanet.com","www.jianshu.com",
                            "www.taobao.com","www.tencent.com","cn.bing.com","www.google.com","www.onnurithdc.co.kr",
                        };

                foreach (var item in addrList)
                {
                    // Each host is probed on its own task, so slow DNS lookups run in parallel.
                    taskList.Add(System.Threading.Tasks.Task.Run(() =>
                    {
                        try
                        {
                            // First throws when a host has no IPv4 address; the catch reports it
                            // and the other probes are unaffected.
                            var result = IpHelper.GetNetLocalIpV4(IPAddress.Parse(Dns.GetHostAddresses(item).First(i => i.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork).ToString()));

                            // AddOrUpdate increments atomically, so concurrent probes reporting
                            // the same address each add one.
                            if (result != null)
                                localIpMap.AddOrUpdate(result, 1, (x, old) => old + 1);
                        }
                        catch (Exception e)
                        {
                            ExceptionMgr.ReportException(e);
                        }
                    }));

                }

                // IpHelper.GetListenLocalIpv4 writes into the same map, running alongside the DNS
                // probes.
                taskList.Add(System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        IpHelper.GetListenLocalIpv4(localIpMap);
                    }
                    catch (Exception e)
                    {
                        ExceptionMgr.ReportException(e);
                    }
                }));

                // Waits at most 100 ms. Tasks still running keep writing into the returned map
                // after the method returns.
                System.Threading.Tasks.Task.WaitAny(System.Threading.Tasks.Task.WhenAll(taskList.ToArray()), System.Threading.Tasks.Task.Delay(100));
            }
            catch (Exception e)
            {
                ExceptionMgr.ReportException(e);
            }
            // Exceptions are reported and swallowed, so callers always get a map, possibly empty.
            return localIpMap;
        }
    }
}
