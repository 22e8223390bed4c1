/*
 * Starts an external local proxy tool in group mode for a browser channel, then builds relay lines
 * for it. Start resolves a LineInfo for the current IDC from the static lineInfoMap, launches the
 * tool and probes the target URL. It then queues one background task for each protocol key found
 * on the line. Each task asks ClientConfig.ElectLineUrl for a node, starts a local proxy through
 * LocalProxy and waits for its port. It then registers a relay in mLineMap and a matching config
 * in mProxyConfigMap, both under the same "host:port" key. Start waits for every task, and when no
 * relay was registered it returns a local-bypass model instead.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperBrowserShared.Config;
namespace SuperBrowserShared.Model.NetChannel.Channel
{
    public partial class GroupChannel : NetChannelBase
    {
        public static readonly string TAG = "GroupChannel";
        /// <summary>
        /// Executable base name. Start appends ".exe" to find the tool in the application base
        /// directory and to look up the port of the running tool. ClearAllProcess passes the bare
        /// name to kill it.
        /// </summary>
        private static readonly string mProcessName = "LocProxy";

        #region 配置相关
        //加速配置
        private ConcurrentDictionary<string, AccelerateConfig> mAccelerate = null;
        //线路映射  Id->线路
        private ConcurrentDictionary<string, NetworkRelayChanenl> mLineMap = null;
        //代理配置
        private ConcurrentDictionary<string, BaseConfig> mProxyConfigMap = null;
        #endregion

        /// <summary>
        /// Holds the result of Process.Start from Start. The early exits that close the launched
        /// Process object set it back to false.
        /// </summary>
        private bool mAlreadyStartProcess;  //开启Room进程
        private ProcessStartInfo processStartInfo;
        private static readonly byte[] key = new byte[]
        {
           0, 0, 0, 0, 0, 0, 0, 0
        };

        private static readonly byte[] iv = new byte[]
        {
           0, 0, 0, 0, 0, 0, 0, 0
        };
        /// <summary>
        /// 选线历史  主机地址->选线类型  idc->选线类型 
        /// </summary>
        public static ConcurrentDictionary<string, List<string>> ProtocolsHistoryMap = new ConcurrentDictionary<string, List<string>>();
        /// <summary>
        /// 线路信息 线路Id(ip/idc)->打开的方式(http/https/socks/ssh)
        /// </summary>
        public static ConcurrentDictionary<string, LineInfo> lineInfoMap = new ConcurrentDictionary<string, LineInfo>();

        /// <summary>
        /// Resolves the LineInfo for proxyInfo.IDC from the static lineInfoMap, or uses a fresh one
        /// when the IDC has no entry. When Line or ProtocolType is missing, both are rebuilt from
        /// primaryCommand.HttpUrl as a single "host:port" key with an empty value. None of the
        /// ProxyType keys then exist, so Start queues no helper for that line. A stored entry is
        /// changed in place, so every reader of that IDC sees the rebuilt fields. The method never
        /// returns null.
        /// </summary>
        public LineInfo GetLineAndType()
        {
            LineInfo lineInfo = null;
            if (lineInfoMap.ContainsKey(proxyInfo.IDC))
            {
                lineInfo = lineInfoMap[proxyInfo.IDC];
            }
            else
            {
                // The new instance is only returned, not added to lineInfoMap, so the next call
                // for the same IDC builds it again from HttpUrl.
                lineInfo = new LineInfo();

            }

            if (lineInfo.Line == null || lineInfo.ProtocolType == null)
            {
                string ip = new Uri(primaryCommand.HttpUrl).Host;
                // https://www.baidu.com/,   https://www.baidu.com:443/mini_program/42
                Int32.TryParse(new Uri(primaryCommand.HttpUrl).Port + "", out int port);
                // primaryCommand.Protocol must be non-null here. A null value makes Equals throw
                // before any line is built, and the exception leaves this method.
                if (primaryCommand.Protocol.Equals("https"))
                {
                    if (port == -1)
                    {
                        port = 443;
                    }
                }
                // Replaces the whole Line dictionary, so any protocol keys an existing entry held
                // are dropped, not merged.
                lineInfo.Line = new Dictionary<string, string>();
                lineInfo.Line.Add($"{ip}:{port}", "");
                // ProtocolType gets the same "host:port" text. Start later passes it as LineId to
                // each protocol helper.
                lineInfo.ProtocolType = $"{ip}:{port}";
            }
            // lineLocationId is filled with an empty dictionary so callers can read it without a
            // null check, even on a stored entry that lacked it.
            if (lineInfo.lineLocationId == null)
            {
                lineInfo.lineLocationId = new Dictionary<string, string>();
            }
            return lineInfo;
        }

        /// <summary>
        /// Only creates the three empty per-instance maps and clears the launch flag. Start
        /// dereferences primaryCommand and proxyInfo, so both must be set before Start runs.
        /// </summary>
        public GroupChannel()
        {
            mAccelerate = new ConcurrentDictionary<string, AccelerateConfig>();
            mLineMap = new ConcurrentDictionary<string, NetworkRelayChanenl>();
            mProxyConfigMap = new ConcurrentDictionary<string, BaseConfig>();
            mAlreadyStartProcess = false;
        }

        /// <summary>
        /// String keys shared by LineInfo.Line, the canOpenLine flags and GroupConfig.ConfigType.
        /// Start looks up Line with exactly these values, so a line key spelled any other way is
        /// ignored.
        /// </summary>
        public class ProxyType
        {
            public const string v2Ray = "v2ray";
            public const string ssl = "ssl";
            public const string ssh = "ssh";
            public const string socks5 = "socks5";
            public const string https = "https";
            public const string http = "http";
        }
        /// <summary>
        /// Launches the tool and builds the relay lines while holding the static lock. It returns
        /// null on a null HttpUrl, a missing executable, too few selection tokens, an ssh request
        /// without history, a failed launch, or a line offering ssh. A model with Status "1" and a
        /// Running state comes back in three cases: after a failed main-node check (local bypass),
        /// when no relay was registered, and on success. Of its parameters only baseProxyType is
        /// read here.
        /// </summary>
        public override NetModel Start(string scheme = null, string ip = null, int port = 0, string userName = null, string password = null, string baseProxyType = null, bool startSshServer = false)
        {
            // A null HttpUrl returns before the lock is taken and before mWorkStatus changes.
            if (primaryCommand.HttpUrl == null)
            {
                return null;
            }
            NetModel model = null;
            lock (loc)
            {
                // A null or empty baseProxyType becomes http. That value decides both the history
                // check and the ssh refusal below.
                if (string.IsNullOrEmpty(baseProxyType))
                {
                    baseProxyType = ProxyType.http;//加速器的方式
                }
                // Set to Start before the checks. Most exits that follow reset it to Stop or
                // Running, but the selection-count and ssh refusals return with it still at Start.
                mWorkStatus = WorkStatus.Start;

                String basePath = AppDomain.CurrentDomain.BaseDirectory;
                string absolutePath = Path.Combine(basePath, mProcessName + ".exe");

                //检查工具是否存在
                if (!File.Exists(absolutePath))
                {
                    LogEx.e(TAG, "LocProxy not exist");
                    mWorkStatus = WorkStatus.Stop;
                    return null;
                }

                LineInfo lineInfo = GetLineAndType();


                // flag1 asks whether selection history exists for this IDC, flag2 whether the
                // resolved line offers the requested type, and flag3 whether ssh was requested.
                bool flag1 = ProtocolsHistoryMap.ContainsKey(proxyInfo.IDC);
                bool flag2 = lineInfo.Line.ContainsKey(baseProxyType);
                bool flag3 = baseProxyType.Equals("ssh");

                if (flag1 && flag2)
                {
                    // Counts the space-separated tokens in the line's value for the requested
                    // type. Example: "a b c" gives 3, which is below both thresholds, so Start
                    // returns null. VIP packages need at least 20 tokens and others at least 15.
                    // An empty value still splits into one token.
                    int chooseTypeCount = lineInfo.Line[baseProxyType].Split(' ').ToList().Count;
                    if (VeryConfig.IsVeryVip(proxyInfo.Package, proxyInfo.SubPackage, proxyInfo.AndroidPackage))
                    {
                        if (chooseTypeCount < 20)
                            return null;
                    }
                    else
                    {
                        if (chooseTypeCount < 15)
                            return null;
                    }
                }
                else
                {
                    // Without both history and a matching line key, an ssh request is refused
                    // before the tool is launched.
                    if (flag3)
                    {
                        return null;
                    }

                }

                // The tool runs with a hidden window. No stream is redirected, so nothing it
                // prints is read back here.
                Process proc = new Process();
                proc.StartInfo.FileName = absolutePath;
                // The acturl scheme depends only on the port: 443 gives https, and any other port,
                // such as 8443, gives http.
                string actUrlScheme = new Uri(primaryCommand.HttpUrl).Port == 443 ? "https" : "http";
                // A timeout of int.MaxValue is passed as -1. pport is the port of the running
                // process with the tool's name. Account, password and token come from proxyInfo,
                // and pexit and pintervalback carry the process-check settings.
                proc.StartInfo.Arguments = $"mode=group account={proxyInfo.Account} pwd={proxyInfo.Pwd} lan=true pport={Utils.GetProcessPortByName(mProcessName + ".exe")} acturl={actUrlScheme}://{new Uri(primaryCommand.HttpUrl).Host}:{new Uri(primaryCommand.HttpUrl).Port} token={proxyInfo.Token} timeout={(timeout == int.MaxValue ? -1 : timeout)} nopport=true pintervalback={mProcessCheckFlag} pexit=true";
                proc.StartInfo.UseShellExecute = true;
                proc.StartInfo.RedirectStandardInput = false;
                proc.StartInfo.RedirectStandardOutput = false;
                proc.StartInfo.RedirectStandardError = false;
                proc.StartInfo.CreateNoWindow = true;
                proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                // mProcess is assigned before the launch result is checked, then cleared again
                // when Start reported false.
                mAlreadyStartProcess = proc.Start();
                mProcess = proc;
                if (!mAlreadyStartProcess)
                {
                    //启动代理进程失败
                    LogEx.e(TAG, "Start proxy process failed");
                    mProcess = null;
                    mWorkStatus = WorkStatus.Stop;
                    return null;
                }
                // Checks that the main node built from HttpUrl is reachable. When the check fails,
                // the channel switches to local acceleration and returns without building any
                // relay. The launched tool keeps running and stays in mProcess.
                UriInfo fail = new UriInfo(primaryCommand.HttpUrl, new Uri(primaryCommand.HttpUrl).Port + "", 443);
                if (!ClientConfig.IsNetOK(fail.Address, fail.Port))
                {
                    LogEx.e(TAG, "主节点校验不通过");
                    LogEx.e(TAG, "线路的地址  " + primaryCommand.HttpUrl);

                    // Bypass sequence, also used when no relay gets registered. It refreshes the
                    // local proxy config, flags local acceleration, marks the channel not
                    // initialised, sets mProcessFlag, empties mLineMap and returns a Running model
                    // with Status "1".
                    UpdateLocalProxyConfig();
                    primaryCommand.isLocalAccelerate = true;
                    mInitStatus = InitStatus.NotInit;
                    mProcessFlag = true;
                    mLineMap.Clear();
                    model = GenerateStartUpProxyPath();
                    model.Status = "1";
                    mWorkStatus = WorkStatus.Running;
                    return model;
                }
                else
                {
                    // Reached when the main node answered. It only logs a warning and continues to
                    // the probe loop.
                    LogEx.w("线下发给我这个线路有问题", "拿不到主节点" + primaryCommand.HttpUrl + ",转到可用线路");
                }
                int fai2 = 0;
                bool ret = false;
                // Probes HttpUrl through HttpingLine with 1000 and the http type. Each failure
                // also pings CheckHttp and CheckHttps with 1500, sleeps one second and counts.
                // After the fourth failure, ret is forced true and the loop ends, so an
                // unreachable URL delays Start by at least four seconds plus probe time.
                while (!(ret = SocketChannelClient.HttpingLine(primaryCommand.HttpUrl, 1000, ProxyType.http)))
                {
                    HttpTools.srping(ClientConfig.CheckHttp, 1500);
                    HttpTools.srping(ClientConfig.CheckHttps, 1500);
                    LogEx.w("httping>call error", "可能网络异常，放过判断1:" + ObjToJson(primaryCommand.HttpUrl) + " ret=" + ret);
                    Thread.Sleep(1000);
                    fai2++;
                    if (fai2 > 3)
                    {
                        ret = true;
                        LogEx.w("httping>call error", "可能网络异常，放过判断2:" + ObjToJson(primaryCommand.HttpUrl) + " ret=" + ret);
                        break;
                    }
                }
                if (!ret)
                {
                    // The loop runs while the list is empty or both check pings fail, re-reading
                    // the list each round. After its fourth retry, ret is forced true.
                    var proxyUrls = GetStartUpProxyUrl();
                    int fai = 0;

                    while (proxyUrls.Count == 0 || (!HttpTools.srping(ClientConfig.CheckHttp, 1500) && !HttpTools.srping(ClientConfig.CheckHttps, 1500)))
                    {
                        HttpTools.srping(ClientConfig.CheckHttp, 1500);
                        HttpTools.srping(ClientConfig.CheckHttps, 1500);
                        LogEx.w("httping>call error", "可能网络异常，放过判断3:" + ObjToJson(primaryCommand.HttpUrl) + " ret=" + ret);
                        Thread.Sleep(1000);
                        fai++;
                        proxyUrls = GetStartUpProxyUrl();
                        if (fai > 3)
                        {
                            ret = true;
                            LogEx.w("httping>call error", "可能网络异常，放过判断4:" + ObjToJson(primaryCommand.HttpUrl) + " ret=" + ret);
                            break;
                        }
                    }
                    // When no start-up proxy URL exists but a check ping succeeds, Start takes the
                    // same local-bypass exit as after the main-node failure.
                    if (proxyUrls.Count == 0 && (HttpTools.srping(ClientConfig.CheckHttp, 1500) || HttpTools.srping(ClientConfig.CheckHttps, 1500)))
                    {
                        LogEx.w("httping", "所有s3都不通,本地绕过:" + primaryCommand.HttpUrl);

                        UpdateLocalProxyConfig();
                        primaryCommand.isLocalAccelerate = true;
                        mInitStatus = InitStatus.NotInit;
                        mProcessFlag = true;
                        mLineMap.Clear();
                        model = GenerateStartUpProxyPath();
                        model.Status = "1";
                        mWorkStatus = WorkStatus.Running;
                        return model;
                    }
                }

                // Resolves the line again after the waits. lineInfoMap is public and static, so
                // the IDC's entry is read fresh rather than reused from the first lookup.
                lineInfo = GetLineAndType();

                LogEx.w(TAG, "lineInfo>>>" + ObjToJson(lineInfo));

                if (lineInfo == null)
                {
                    proc.Close();
                    mAlreadyStartProcess = false;
                    mProcess = null;
                    mWorkStatus = WorkStatus.Stop;
                    return null;
                }
                // A line that offers ssh ends Start here: the Process object is closed and state
                // returns to Stop before any helper runs. Process.Close releases the component's
                // resources without terminating the launched process.
                if (lineInfo.Line.ContainsKey("ssh"))
                {
                    proc.Close();
                    mAlreadyStartProcess = false;
                    mProcess = null;
                    mWorkStatus = WorkStatus.Stop;
                    return null;
                }

                Uri url = new Uri(primaryCommand.HttpUrl); //失败地址 
                var failUrl = "";
                // Port on the base channel is set to a free local port from Query before any
                // helper task starts.
                Port = new Query().GetAvailablePort();
                //1.初始化线路映射
                List<Task> tasks = new List<Task>();
                Dictionary<string, bool> canOpenLine = new Dictionary<string, bool>();
                int lineType;
                // With isForceVpn set, no helper is queued. tasks stays empty, mLineMap ends empty
                // and Start takes the no-line branch below.
                if (isForceVpn)
                {
                    lineType = 5;
                }
                else
                {
                    lineType = ClientConfig.MaxFreeMode;
                    /* 最快加速模式 */
                    if (lineInfo.Line.ContainsKey(ProxyType.v2Ray))
                    {
                        // Each Set* helper appends an already-running task to tasks and records
                        // its type in canOpenLine. Results show up only through mLineMap and
                        // mProxyConfigMap. FailUri is always the empty failUrl here, and the v2ray
                        // helper does not read ConfigBaseInfo.
                        SetV2Ray(new ServerConfig
                        {
                            ProxyType = ProxyType.v2Ray,
                            ConfigBaseInfo = ClientConfig.electError,
                            FailUri = failUrl,
                            ConfigInfo = lineInfo.Line[ProxyType.v2Ray],
                            LineId = lineInfo.ProtocolType,
                        }, tasks, canOpenLine);
                    }
                    if (lineInfo.Line.ContainsKey(ProxyType.ssl))
                    {
                        // The ssl line also passes lineInfo.SNI as Domain. SetSSl itself only
                        // posts ConfigInfo.
                        SetSSl(new ServerConfig
                        {
                            ProxyType = ProxyType.ssl,
                            FailUri = failUrl,
                            ConfigInfo = lineInfo.Line[ProxyType.ssl],
                            LineId = lineInfo.ProtocolType,
                            Domain = lineInfo.SNI
                        }, tasks, canOpenLine);
                    }
                    if (lineInfo.Line.ContainsKey(ProxyType.ssh))
                    {
                        // Startup_Ip is the host of HttpUrl. SetSSH and SetSocks5 copy it into the
                        // GroupConfig they register.
                        SetSSH(new ServerConfig
                        {
                            ProxyType = ProxyType.ssh,
                            FailUri = failUrl,
                            ConfigInfo = lineInfo.Line[ProxyType.ssh],
                            LineId = lineInfo.ProtocolType,
                            Startup_Ip = url.Host
                        }, tasks, canOpenLine);
                    }
                    if (lineInfo.Line.ContainsKey(ProxyType.socks5))
                    {
                        SetSocks5(new ServerConfig
                        {
                            ProxyType = ProxyType.socks5,
                            FailUri = failUrl,
                            ConfigInfo = lineInfo.Line[ProxyType.socks5],
                            LineId = lineInfo.ProtocolType,
                            Startup_Ip = url.Host
                        }, tasks, canOpenLine);
                    }
                    if (lineInfo.Line.ContainsKey(ProxyType.https))
                    {
                        SetHttps(new ServerConfig
                        {
                            ProxyType = ProxyType.https,
                            FailUri = failUrl,
                            ConfigInfo = lineInfo.Line[ProxyType.https],
                            LineId = lineInfo.ProtocolType,
                        }, tasks, canOpenLine);
                    }
                    // The count is read while the earlier helper tasks may still be running and
                    // before the map is cleared below. An entry from a previous Start, or one just
                    // added by another helper, therefore keeps the http helper from being queued.
                    if (mProxyConfigMap.Count() == 0)
                    {
                        if (lineInfo.Line.ContainsKey(ProxyType.http))
                        {
                            SetHttp(new ServerConfig
                            {
                                ProxyType = ProxyType.http,
                                FailUri = failUrl,
                                ConfigInfo = lineInfo.Line[ProxyType.http],
                                LineId = lineInfo.ProtocolType,

                            }, tasks, canOpenLine);
                        }
                    }
                }

                // Initializing marks the wait for the helper tasks. Each helper body runs in its
                // own try/catch, so WaitAll normally returns once all of them have finished.
                mInitStatus = InitStatus.Initializing;
                mLineMap.Clear();
                mProxyConfigMap.Clear();
                Task.WaitAll(tasks.ToArray());

                //商户添加的bug，关闭正常的主线链接
                if (ClientConfig.CloseMainLine)
                    mLineMap.Clear();
                // No working line returns a running model with no registered relay lines.
                if (mLineMap.Count() == 0)
                {
                    mInitStatus = InitStatus.NotInit;
                    mProcessFlag = true;
                    mLineMap.Clear();
                    model = GenerateStartUpProxyPath();
                    model.Status = "1";
                    mWorkStatus = WorkStatus.Running;
                    return model;
                }

                // When the stored line's ID is not among the registered relay keys, the IDC's
                // selection history and line info are dropped. The next GetLineAndType call then
                // rebuilds from HttpUrl. Registered keys look like "host:port", plus the fixed
                // "http" or "https" keys from those two helpers.
                if (lineInfoMap.ContainsKey(ProxyInfo.IDC))
                {
                    if (!mLineMap.ContainsKey(lineInfoMap[ProxyInfo.IDC].ID))
                    {
                        ProtocolsHistoryMap.TryRemove(ProxyInfo.IDC, out _);
                        lineInfoMap.TryRemove(ProxyInfo.IDC, out _);
                    }
                }

                model = GenerateStartUpProxyPath();
                model.Status = "1";
            }
            // Running is set after the lock is released and only on the success path. Every early
            // return inside the lock sets its own status first.
            mWorkStatus = WorkStatus.Running;
            return model;
        }


        /// <summary>
        /// Returns a one-element list holding a clone of uriInfoHandle. The count is always 1,
        /// which makes proxyUrls.Count == 0 false in Start.
        /// </summary>
        public override List<UriInfo> GetStartUpProxyUrl()
        {
            List<UriInfo> apiUriInfo = new List<UriInfo>();
            apiUriInfo.Add(uriInfoHandle.Clone() as UriInfo);
            return apiUriInfo;
        }

        /// <summary>
        /// Builds a one-line summary for the vpn log, listing each config as type-&gt;port.
        /// Example: two configs give "(ssl-&gt;1080,http-&gt;1081,)" with a trailing comma,
        /// followed by the count and the tool's port. Any exception while enumerating returns only
        /// its message.
        /// </summary>
        private string GroupProxyLogPath()
        {
            try
            {
                string map = "(";
                foreach (var item in mProxyConfigMap)
                {
                    map += item.Value.ConfigType + "->" + item.Value.Port + ",";
                }
                return $"0 ,0 ,0 ,0 包代理:{map}),mProxyConfigMap.Count()->{mProxyConfigMap.Count()} watch_port:{Utils.GetProcessPortByName(mProcessName + ".exe")}";
            }
            catch (Exception er)
            {
                return er.Message;
            }
        }

        /// <summary>
        /// Queues a task that posts the v2ray request from V2RayGetLine to ElectLineUrl with a 3
        /// second timeout, passing a UriInfo built from CheckHttp and 80. It starts a local proxy
        /// from the response body and registers the relay under "responseHost:proxyId".
        /// </summary>
        private void SetV2Ray(ServerConfig serverConfig, List<Task> tasks, Dictionary<string, bool> canOpenLine)
        {
            tasks.Add(Task.Factory.StartNew(() =>
            {
                LogEx.d(TAG, Query.TAG);
                try
                {
                    // Add, unlike the indexer used by the other helpers, throws on a duplicate
                    // key. The throw lands in the catch, and no line is started.
                    lock (canOpenLine) canOpenLine.Add(serverConfig.ProxyType, false);
                    var apiUrl = ClientConfig.ElectLineUrl;
                    var response = HttpWebResponseUtility.HttpPost(apiUrl, new UriInfo(ClientConfig.CheckHttp, 80.ToString()), V2RayGetLine(serverConfig.ConfigInfo), timeoutSecond: 3);
                    if (response == null)
                        return;
                    LogEx.d(TAG, $"获取{response.ResponseUri} {ProxyType.v2Ray}:{serverConfig.ConfigInfo}");
                    // proxyId is both the port that WaitForPort waits on and the port of the
                    // registered UriInfo, and -1 means the local proxy did not start. The host
                    // list holds the response host and the part before ':' of CheckHttps and
                    // CheckHttp. Example: "check.example:443" becomes "check.example".
                    int proxyId = LocalProxy.LocalProxy_VProxy(
                        ClientConfig.V2RayPath + " -config VConfig.json",
                        "VConfig.json",
                        "VLog.txt",
                        response.Content,
                        new List<string>() {
                        response.ResponseUri.Host,
                            ClientConfig.CheckHttps.Split(':').First(),
                            ClientConfig.CheckHttp.Split(':').First()
                        });
                    if (proxyId == -1 || Utils.WaitForPort(proxyId) == -1)
                    {
                        LogEx.d(TAG, "初始化失败    线路是：" + V2RayGetLine(serverConfig.ConfigInfo) + "    节点是：" + apiUrl);
                        return;
                    }
                    else
                    {
                        LogEx.d(TAG, "初始化成功    线路是：" + V2RayGetLine(serverConfig.ConfigInfo) + "    节点是：" + apiUrl);
                        LogEx.d(TAG, $"成功{response.ResponseUri} {ProxyType.v2Ray}:{serverConfig.ConfigInfo}");
                    }

                    // The flag turns true once the port answers, even when the IsNetOK check right
                    // after it fails and nothing gets registered.
                    lock (canOpenLine) canOpenLine[serverConfig.ProxyType] = true;
                    var uriInfo = new UriInfo(response.ResponseUri.Host, proxyId.ToString(), 80);
                    if (!ClientConfig.IsNetOK(uriInfo.Address, uriInfo.Port))
                    {
                        LogEx.w(TAG, ", not OK");
                        return;
                    }


                    // The same key in both maps ties the relay to its config. TryAdd keeps any
                    // entry already stored under that key.
                    mLineMap.TryAdd(response.ResponseUri.Host + ":" + proxyId, new NetworkRelayChanenl
                    {
                        HttpUri = uriInfo,
                        HttpUriHighPriority = uriInfo,
                        HttpsUri = uriInfo,
                        HttpsUriHighPriority = uriInfo,
                        Port = proxyId + "",
                        SshInfo = null,
                        Scheme = ""
                    });

                    mProxyConfigMap.TryAdd(response.ResponseUri.Host + ":" + proxyId, new GroupConfig
                    {
                        ConfigInfo = V2RayGetLine(serverConfig.ConfigInfo),
                        ConfigType = ProxyType.v2Ray,
                        Port = proxyId,
                    });

                    LogEx.w(TAG, ProxyType.v2Ray + ",线路:" + uriInfo.Address + ":" + uriInfo.Port + "  完成");
                }
                catch (Exception ex)
                {
                    LogEx.e(TAG, "", ex);
                }
            }));
        }

        /// <summary>
        /// Queues a task that posts the ssh request built from SSHGetLine and sorts the returned
        /// config entries by server IP. It passes each field as a JSON array string to
        /// LocalProxy_SSH and registers the relay under "main_ip:proxyId".
        /// </summary>
        private void SetSSH(ServerConfig serverConfig, List<Task> tasks, Dictionary<string, bool> canOpenLine)
        {
            tasks.Add(Task.Factory.StartNew(() =>
            {
                LogEx.d(TAG, Query.TAG);
                try
                {
                    lock (canOpenLine) canOpenLine[serverConfig.ProxyType] = false;
                    var apiUrl = ClientConfig.ElectLineUrl;
                    JArray servers = SSHGetLine(serverConfig.ConfigInfo);
                    // SSHGetLine returns [servers, request object]. servers[1]["key"] therefore
                    // reads the request object's key, and servers[0] is the server list; swapping
                    // that order breaks this payload.
                    var content = new
                    {
                        key = servers[1]["key"],
                        servers = servers[0],
                        Startup_Ip = serverConfig.Startup_Ip
                    };
                    var response = HttpWebResponseUtility.HttpPost(apiUrl, new UriInfo(ClientConfig.CheckHttp, 80.ToString()), JsonConvert.SerializeObject(content), timeoutSecond: 3);
                    if (response == null)
                        return;
                    if (response == null || string.IsNullOrEmpty(response.Content))
                    {
                        return;
                    }
                    // The response must be a non-empty JSON object whose status equals Normal and
                    // whose config array is non-empty. A missing status, key or main_ip field
                    // makes the read throw into the catch.
                    var ret = JsonConvert.DeserializeObject<JObject>(response.Content);
                    if (ret == null || ret.Count == 0)
                    {
                        LogEx.d(TAG, $"{serverConfig.ProxyType}:{serverConfig.ConfigInfo}返回为空");
                        return;
                    }
                    if (ret["status"].ToObject<string>() != LineQueryResponseStatus.Normal)
                    {
                        return;
                    }
                    if (ret["config"] == null || ret["config"].ToObject<JArray>().Count == 0)
                        return;
                    // Sorting by trimmed serverip gives the six parallel arrays below a fixed
                    // order, whatever order the response used.
                    ret["config"] = new JArray(ret["config"].ToObject<JArray>().OrderBy(x => x["serverip"].ToObject<string>().Trim()));
                    Console.WriteLine($"ssh config:{ret["config"].Count()}");
                    LogEx.d(TAG, $"退出原因 ssh config:{ret["config"].Count()}");
                    JArray configJArr = ret["config"].ToObject<JArray>();
                    string key = ret["key"].ToObject<string>();
                    string mainIp = ret["main_ip"].ToObject<string>();

                    JArray serverip = new JArray();
                    JArray proxy_port = new JArray();
                    JArray uri_port = new JArray();
                    JArray server_port = new JArray();
                    JArray username = new JArray();
                    JArray password = new JArray();

                    // Index i in every array refers to the same config entry, so the arrays must
                    // be filled together in one pass.
                    for (int i = 0; i < configJArr.Count; i++)
                    {
                        JObject o = (JObject)configJArr[i];

                        serverip.Add(o["serverip"]);
                        proxy_port.Add(o["proxy_port"]);
                        uri_port.Add(o["uri_port"]);
                        server_port.Add(o["server_port"]);
                        username.Add(o["username"]);
                        password.Add(o["password"]);
                    }

                    // JArray.ToString produces JSON text. LocalProxy_SSH receives the six arrays
                    // as strings plus the key from the response.
                    int proxyId = LocalProxy.LocalProxy_SSH(serverip.ToString(), proxy_port.ToString(), uri_port.ToString(), server_port.ToString(), username.ToString(), password.ToString(), key);
                    if (proxyId == -1 || Utils.WaitForPort(proxyId) == -1)
                    {
                        LogEx.d(TAG, "初始化失败    线路是：" + SSHGetLine(serverConfig.ConfigInfo) + "    节点是：" + apiUrl);
                        return;
                    }
                    else
                    {
                        LogEx.d(TAG, "初始化成功    线路是：" + SSHGetLine(serverConfig.ConfigInfo) + "    节点是：" + apiUrl);
                    }
                    lock (canOpenLine) canOpenLine[serverConfig.ProxyType] = true;
                    // The relay first points at main_ip. The loop below swaps in a config entry
                    // whose serverip equals the host part of CheckHttps and stops at the match;
                    // without a match, main_ip stays.
                    var uriInfo = new UriInfo(mainIp, proxyId.ToString(), 80);
                    if (!ClientConfig.IsNetOK(uriInfo.Address, uriInfo.Port))
                    {
                        LogEx.w(TAG, "mainIp, not OK");
                        return;
                    }
                    UriInfo GostUriInfo;
                    /* 节点倒转 */
                    var Unused = ClientConfig.CheckHttps.Split(':')[0];
                    configJArr.Reverse();
                    foreach (var item in configJArr)
                    {
                        GostUriInfo = new UriInfo(item["serverip"].ToString(), proxyId.ToString(), 80);
                        if (GostUriInfo.Address == Unused)
                        {
                            uriInfo = new UriInfo(item["serverip"].ToString(), proxyId.ToString(), 80);
                            break;
                        }

                    }

                    // Only three URI fields are set here, so HttpsUriHighPriority keeps its
                    // default, unlike the v2ray relay.
                    mLineMap.TryAdd(mainIp + ":" + proxyId, new NetworkRelayChanenl
                    {
                        HttpUri = uriInfo, //获取端口对象
                        HttpUriHighPriority = uriInfo, //和上面一样 猜的
                        HttpsUri = uriInfo, //和上面一样 猜的
                        Port = proxyId + "",
                        SshInfo = null,
                        Scheme = ""
                    });

                    LogEx.d(TAG, "mainIp ssh " + uriInfo.Address);

                    LogEx.d(TAG, "uriInfo ssh " + uriInfo.Address);

                    // ConfigInfo stores the whole response text, with its config array already
                    // sorted.
                    mProxyConfigMap.TryAdd(mainIp + ":" + proxyId, new GroupConfig
                    {
                        Keys = key,
                        Startup_Ip = serverConfig.Startup_Ip,
                        Startup_Port = Convert.ToInt32(serverConfig.Startup_Port),
                        ConfigInfo = ret.ToString(),
                        ConfigType = ProxyType.ssh,
                        Port = proxyId
                    });

                    LogEx.w(TAG, ProxyType.ssh + ",线路:" + uriInfo.Address + ":" + uriInfo.Port + "  完成");
                }
                catch (Exception ex)
                {
                    LogEx.e(TAG, "", ex);
                }
            }));
        }

        /// <summary>
        /// Queues a task that posts ConfigInfo unchanged and expects a GostServerModel whose status
        /// equals Normal. It starts a local proxy from the response and registers the relay under
        /// "ip:proxyId".
        /// </summary>
        private void SetSSl(ServerConfig serverConfig, List<Task> tasks, Dictionary<string, bool> canOpenLine)
        {
            tasks.Add(Task.Factory.StartNew(() =>
            {
                LogEx.d(TAG, Query.TAG);
                try
                {
                    lock (canOpenLine) canOpenLine[serverConfig.ProxyType] = false;
                    var apiUrl = ClientConfig.ElectLineUrl;
                    var content = serverConfig.ConfigInfo;
                    var response = HttpWebResponseUtility.HttpPost(apiUrl, new UriInfo(ClientConfig.CheckHttp, 80.ToString()), content, timeoutSecond: 3);
                    if (response == null)
                        return;

                    LogEx.d(TAG, $"获取ssl ssl: {content} 线路:{serverConfig.FailUri} {ClientConfig.ElectLineUrl}");
                    Console.WriteLine($"获取{content}");
                    var ret = JsonConvert.DeserializeObject<GostServerModel>(response.Content);
                    if (ret == null || ret.status != LineQueryResponseStatus.Normal)
                    {
                        LogEx.w(TAG, $"ssl获取线路失败 {ClientConfig.ElectLineUrl}");
                        return;
                    }
                    LogEx.w(TAG, $"获取ssl完成");
                    JObject config = (JObject)ret.config;
                    int proxyId = LocalProxy.LocalProxy_GOST(response.Content);
                    if (proxyId == -1 || Utils.WaitForPort(proxyId) == -1)
                    {
                        LogEx.d(TAG, "api ,LocalProxy timeout");
                        return;
                    }
                    lock (canOpenLine) canOpenLine[serverConfig.ProxyType] = true;

                    // The relay port comes from the response's config.local_port, not from
                    // proxyId. The IsNetOK check and the registered URI use that port, while the
                    // map key still uses proxyId.
                    var uriInfo = new UriInfo(ret.ip, ret.config["local_port"].ToString(), 80);
                    if (!ClientConfig.IsNetOK(uriInfo.Address, uriInfo.Port))
                    {
                        LogEx.w(TAG, "ssl, not OK");
                        return;
                    }

                    /* http代理可能，进行socks5转http */
                    if (Boolean.Parse(ClientConfig.http2SocksOpen))
                    {
                        var p = Utils.GetProcessPortByName(ClientConfig.socksProxy);
                        LogEx.d(TAG, "socksProxy" + ClientConfig.socksProxy + ":" + p);
                        W2.W2_V2RaySetServer(ClientConfig.defaultIp, p + "");
                    }

                    mLineMap.TryAdd(uriInfo.Address + ":" + proxyId, new NetworkRelayChanenl
                    {
                        HttpUri = uriInfo,
                        HttpUriHighPriority = uriInfo,
                        HttpsUri = uriInfo,
                        Port = proxyId + "",
                        SshInfo = null,
                        Scheme = ""
                    });

                    try
                    {
                        // This has its own try/catch. When ConfigInfo does not parse as
                        // GostConfig, the relay stays in mLineMap without a matching config entry.
                        mProxyConfigMap.TryAdd(uriInfo.Address + ":" + proxyId, (GostConfig)Utils.JsonToObj<GostConfig>(serverConfig.ConfigInfo));
                    }
                    catch (Exception es)
                    {
                        LogEx.d(TAG, "", es);
                    }

                    LogEx.w(TAG, ProxyType.ssl + ",线路:" + uriInfo.Address + ":" + uriInfo.Port + "  完成");
                    LogEx.w(TAG, $"number : {Thread.CurrentThread.ManagedThreadId} ssl done {uriInfo.Address}:{uriInfo.Port}");
                }
                catch (Exception ex)
                {
                    LogEx.e(TAG, "", ex);
                }
            }));
        }

        /// <summary>
        /// Queues a task that sends ConfigInfo as the key query of a GET with a 50 second timeout.
        /// It starts a local proxy from the response and registers the relay under "ip:proxyId".
        /// </summary>
        private void SetSocks5(ServerConfig serverConfig, List<Task> tasks, Dictionary<string, bool> canOpenLine)
        {
            tasks.Add(Task.Factory.StartNew(() =>
            {
                LogEx.d(TAG, Query.TAG);
                try
                {
                    lock (canOpenLine) canOpenLine[serverConfig.ProxyType] = false;
                    var apiUrl = ClientConfig.ElectLineUrl;
                    var content = serverConfig.ConfigInfo.ToString();
                    // Uri.EscapeDataString percent-encodes the whole config text, so its JSON
                    // braces and quotes survive inside the query string.
                    var response = HttpWebResponseUtility.HttpGet($"{apiUrl}?key={Uri.EscapeDataString(content)}", timeoutSecond: 50);
                    if (response == null)
                        return;
                    LogEx.w(TAG, $"获取socks5 content:{content} 线路:{serverConfig.FailUri} {ClientConfig.ElectLineUrl}");


                    // ConfigInfo must itself be a JSON object with a key field. Other text throws
                    // here, and the catch skips the line even after a good response.
                    IDictionary dics = (IDictionary)JsonConvert.DeserializeObject(content, typeof(IDictionary));
                    LogEx.w(TAG, dics["key"] + "");
                    var ret = JsonConvert.DeserializeObject<Socks5ServerModel>(response.Content);
                    if (ret == null || ret.status != LineQueryResponseStatus.Normal)
                    {
                        LogEx.w(TAG, "线路获取失败");
                        return;
                    }
                    int proxyId = LocalProxy.LocalProxy_GOST(response.Content);
                    if (proxyId == -1 || Utils.WaitForPort(proxyId) == -1)
                    {
                        LogEx.d(TAG, "api ,LocalProxy timeout");
                        return;
                    }
                    LogEx.w(TAG, "执行进程成功 port = " + proxyId);
                    lock (canOpenLine) canOpenLine[serverConfig.ProxyType] = true;
                    var uriInfo = new UriInfo(ret.ip, proxyId.ToString(), 80);
                    if (!ClientConfig.IsNetOK(uriInfo.Address, uriInfo.Port))
                    {
                        LogEx.w(TAG, "default, not OK");
                        return;
                    }
                    mLineMap.TryAdd(ret.ip + ":" + proxyId, new NetworkRelayChanenl
                    {
                        HttpUri = uriInfo,
                        HttpUriHighPriority = uriInfo,
                        HttpsUri = uriInfo,
                        Port = proxyId + "",
                        SshInfo = null,
                        Scheme = ""
                    });

                    // The stored config is the original request text, not the service response.
                    mProxyConfigMap.TryAdd(ret.ip + ":" + proxyId, new GroupConfig
                    {
                        ConfigInfo = serverConfig.ConfigInfo,
                        ConfigType = ProxyType.socks5,
                        Startup_Ip = serverConfig.Startup_Ip,
                        Startup_Port = Convert.ToInt32(serverConfig.Startup_Port),
                        Port = proxyId
                    });

                    LogEx.w(TAG, ProxyType.socks5 + ",线路:" + uriInfo.Address + ":" + uriInfo.Port + "  完成");
                }
                catch (Exception ex)
                {
                    LogEx.e(TAG, "", ex);
                }

            }));
        }

        /// <summary>
        /// Queues a task that posts only the text before the first ':' of ConfigInfo. It registers
        /// the resulting relay under "ip:proxyId" and under the fixed key "https".
        /// </summary>
        private void SetHttps(ServerConfig serverConfig, List<Task> tasks, Dictionary<string, bool> canOpenLine)
        {
            tasks.Add(Task.Factory.StartNew(() =>
            {
                LogEx.d(TAG, Query.TAG);
                try
                {
                    lock (canOpenLine) canOpenLine[serverConfig.ProxyType] = false;
                    var apiUrl = ClientConfig.ElectLineUrl;
                    var content = serverConfig.ConfigInfo;
                    content = content.Split(':').First();
                    var response = HttpWebResponseUtility.HttpPost(apiUrl, new UriInfo(ClientConfig.CheckHttp, 80.ToString()), content, timeoutSecond: 3);
                    if (response == null)
                        return;
                    LogEx.w(TAG, $"获取https content:{content} 线路:{serverConfig.FailUri} {ClientConfig.ElectLineUrl}");
                    Console.WriteLine($"获取{content}");
                    var ret = JsonConvert.DeserializeObject<Socks5ServerModel>(response.Content);
                    if (ret == null || ret.status != LineQueryResponseStatus.Normal)
                    {
                        LogEx.w(TAG, $"线路获取失败{content}");
                        return;
                    }
                    int proxyId = LocalProxy.LocalProxy_GOST(response.Content);
                    if (proxyId == -1 || Utils.WaitForPort(proxyId) == -1)
                    {
                        LogEx.d(TAG, "api ,LocalProxy timeout");
                        return;
                    }
                    lock (canOpenLine) canOpenLine[serverConfig.ProxyType] = true;
                    var uriInfo = new UriInfo(ret.ip, proxyId.ToString(), 80);
                    if (!ClientConfig.IsNetOK(uriInfo.Address, uriInfo.Port))
                    {
                        LogEx.w(TAG, "default, not OK");
                        return;
                    }
                    // TryAdd under the fixed "https" key leaves any earlier entry with that key in
                    // place, so only the first https relay holds it.
                    mLineMap.TryAdd(ret.ip + ":" + proxyId, new NetworkRelayChanenl
                    {
                        HttpUri = uriInfo,
                        HttpUriHighPriority = uriInfo,
                        HttpsUri = uriInfo,
                        Port = proxyId + "",
                        SshInfo = null,
                        Scheme = ""
                    });

                    /* 负载需要 */
                    mLineMap.TryAdd("https", new NetworkRelayChanenl
                    {
                        HttpUri = uriInfo,
                        HttpUriHighPriority = uriInfo,
                        HttpsUri = uriInfo,
                        Port = proxyId + "",
                        SshInfo = null,
                        Scheme = ""
                    });


                    // Only this helper sets UseTlS and an empty V2RayTlS on its config.
                    mProxyConfigMap.TryAdd(ret.ip + ":" + proxyId, new GroupConfig
                    {
                        ConfigInfo = serverConfig.ConfigInfo,
                        ConfigType = ProxyType.https,
                        Port = proxyId,
                        UseTlS = true,
                        V2RayTlS = new V2RayTlS() { },
                    });


                    LogEx.w(TAG, ProxyType.https + ",线路:" + uriInfo.Address + ":" + uriInfo.Port + "  完成");
                }
                catch (Exception ex)
                {
                    LogEx.e(TAG, "", ex);
                }

            }));
        }

        /// <summary>
        /// Queues a task that resolves and starts a line like the https helper, then health-checks
        /// it before registering it under "ip:proxyId" and the fixed key "http". One probe round
        /// runs, then three more one second apart. A failed round kills the local proxy and clears
        /// the flag.
        /// </summary>
        private void SetHttp(ServerConfig serverConfig, List<Task> tasks, Dictionary<string, bool> canOpenLine)
        {
            tasks.Add(Task.Factory.StartNew(() =>
            {
                LogEx.d(TAG, Query.TAG);
                try
                {
                    lock (canOpenLine) canOpenLine[serverConfig.ProxyType] = false;
                    var apiUrl = ClientConfig.ElectLineUrl;
                    var content = serverConfig.ConfigInfo;
                    content = content.Split(':').First();
                    var response = HttpWebResponseUtility.HttpPost(apiUrl, new UriInfo(ClientConfig.CheckHttp, 80.ToString()), content, timeoutSecond: 3);
                    if (response == null)
                        return;
                    LogEx.d(TAG, $"获取http content:{content} 线路:{serverConfig.FailUri} {ClientConfig.ElectLineUrl}");
                    Console.WriteLine($"获取{content}");
                    var ret = JsonConvert.DeserializeObject<Socks5ServerModel>(response.Content);
                    if (ret == null || ret.status != LineQueryResponseStatus.Normal) //GOST线路
                    {
                        LogEx.w(TAG, "default 线路获取失败");
                        return;
                    }
                    int proxyId = LocalProxy.LocalProxy_GOST(response.Content);
                    if (proxyId == -1 || Utils.WaitForPort(proxyId) == -1)
                    {
                        LogEx.d(TAG, "api ,LocalProxy timeout");
                        return;
                    }
                    lock (canOpenLine) canOpenLine[serverConfig.ProxyType] = true;
                    var uriInfo = new UriInfo(ret.ip, proxyId.ToString(), 80);
                    if (!ClientConfig.IsNetOK(uriInfo.Address, uriInfo.Port))
                    {
                        LogEx.w(TAG, "default, not OK");
                        return;
                    }

                    // Logs two pre-test pings whose results go only to the log. It returns -1 as
                    // soon as a ping of CheckHttps with 1500 fails and 1 when it succeeds, so
                    // uriInfo affects only the logged ping.
                    int check()
                    {
                        LogEx.w(TAG, "预测试checkHttps" + HttpTools.srping("http://" + uriInfo.joinIp, 1500));
                        LogEx.w(TAG, "预测试checkHttps" + HttpTools.srping(ClientConfig.CheckHttps, 1500));
                        int count = 0;
                        while (!HttpTools.srping(ClientConfig.CheckHttps, 1500))
                        {
                            count++;
                            if (count > 0)
                            {
                                return -1;
                            }
                            else
                            {
                                LogEx.w("socks5远程握手异常", "线路 http://" + uriInfo.joinIp + "测试可用性:假的");
                            }
                        }
                        LogEx.w(TAG, "checkHttps(cloud-x).WaitInit()");
                        return 1;
                    }

                    /* 先尝试代理握手 */
                    try
                    {
                        // The first result is ignored. Only an exception here ends the helper, and
                        // then the local proxy is not killed and canOpenLine stays true.
                        check();
                    }
                    catch (Exception d)
                    {
                        LogEx.e(TAG, ProxyType.http + "最新集群测试失败EEError:" + d.StackTrace);
                        return;
                    }

                    // Each of the three rounds sleeps a second first, so a passing line takes at
                    // least three seconds plus probe time before it is registered. A -1 result
                    // kills the local process by proxyId.
                    for (int i = 0; i < 3; i++)
                    {
                        Thread.Sleep(1000);
                        try
                        {
                            if (check() == -1)
                            {
                                LogEx.e(TAG, ProxyType.http + "最新集群测试失败" + uriInfo.Address + ":" + uriInfo.Port);
                                LocalProxy.KillProcessById(proxyId);
                                lock (canOpenLine) canOpenLine[serverConfig.ProxyType] = false;
                                return;
                            }
                        }
                        catch (Exception d)
                        {
                            LogEx.e(TAG, ProxyType.http + "最新集群测试失败EEError:" + d.StackTrace);
                            return;
                        }

                    }

                    /* http代理可能，进行socks5转http */
                    if (Boolean.Parse(ClientConfig.http2SocksOpen))
                    {
                        var p = Utils.GetProcessPortByName(ClientConfig.socksProxy);
                        LogEx.d(TAG, "socksProxy" + ClientConfig.socksProxy + ":" + p);
                        W2.W2_V2RaySetServer(ClientConfig.defaultIp, p + "");
                    }
                    // Registered under "ip:proxyId" and under the fixed "http" key, the same
                    // pattern the https helper uses.
                    mLineMap.TryAdd(ret.ip + ":" + proxyId, new NetworkRelayChanenl
                    {
                        HttpUri = uriInfo,
                        HttpUriHighPriority = uriInfo,
                        HttpsUri = uriInfo,
                        Port = proxyId + "",
                        SshInfo = null,
                        Scheme = ""
                    });

                    /* 负载需要 */
                    mLineMap.TryAdd("http", new NetworkRelayChanenl
                    {
                        HttpUri = uriInfo,
                        HttpUriHighPriority = uriInfo,
                        HttpsUri = uriInfo,
                        Port = proxyId + "",
                        SshInfo = null,
                        Scheme = ""
                    });

                    mProxyConfigMap.TryAdd(ret.ip + ":" + proxyId, new GroupConfig
                    {
                        ConfigInfo = serverConfig.ConfigInfo,
                        ConfigType = ProxyType.http,
                        Port = proxyId
                    });

                    LogEx.w(TAG, ProxyType.http + ",线路:" + uriInfo.Address + ":" + uriInfo.Port + "  完成");

                }
                catch (Exception ex)
                {
                    LogEx.e(TAG, "", ex);
                }
            }));
        }

        /// <summary>
        /// Builds the one-object request sent by the v2ray helper. The node is read from
        /// free_mode[0] under the lowercase IDC. For VIP users a random element of vip_nodes is
        /// appended. Example: IDC "US", vip_nodes ["1","2"] and Next(2) returning 1 give the key
        /// "us2". A missing key yields "", because a null token plus "" is "". An empty vip_nodes
        /// makes the index throw.
        /// </summary>
        private JArray V2RayGetLine(string configInfoStr)
        {
            string node = "";
            // IsVipUser is a separate check from the VeryConfig.IsVeryVip call in Start. Only
            // IsVipUser picks the node set here.
            if (IsVipUser)
            {
                var vipNodes = ((JArray)JsonConvert.DeserializeObject<IDictionary>(configInfoStr)["vip_nodes"]);
                var chosen = new Random().Next(vipNodes.Count);
                node = ((JArray)JsonConvert.DeserializeObject<IDictionary>(configInfoStr)["free_mode"])[0][$"{ProxyInfo.IDC.ToLower()}{vipNodes[chosen]}"] + "";
                LogEx.d(TAG, node);
            }
            else
            {
                node = ((JArray)JsonConvert.DeserializeObject<IDictionary>(configInfoStr)["free_mode"])[0][ProxyInfo.IDC.ToLower()] + "";
            }
            // Fixed request fields. The timeouts come from ClientConfig, and failure_count and
            // use_auth are sent as strings.
            JObject configInfo = new JObject
            {
                ["node"] = node,
                ["key"] = ClientConfig.keyAwm2,
                ["country"] = ProxyInfo.IDC.ToLower(),
                ["version"] = "2_1",
                ["network"] = "tcp",
                ["filter"] = "out",
                ["success_timeout"] = ClientConfig.httpSuccessTimeout,
                ["failure_timeout"] = ClientConfig.httpFailureTimeout,
                ["failure_count"] = "3",
                ["last_ports"] = "",
                ["user_account"] = "",
                ["use_auth"] = "False",
            };

            return new JArray()
            {
                configInfo
            };
        }

        /// <summary>
        /// Adds nothing to the base behaviour.
        /// </summary>
        public override void Stop()
        {
            base.Stop();
        }

        /// <summary>
        /// Reports alive without checking mProcess or the registered lines.
        /// </summary>
        public override bool IsAlive()
        {
            return true;
        }

        /// <summary>
        /// Restarting goes through ManualRestart, not through Stop followed by Start in this class.
        /// </summary>
        public override void ReStart()
        {
            ManualRestart();
        }

        /// <summary>
        /// The kills run on a background task, and this method returns without waiting for them.
        /// The socks proxy tool's name is killed before the group tool's.
        /// </summary>
        public static void ClearAllProcess()
        {
            Task.Factory.StartNew(() =>
            {
                StartTool.KillProcessAndChildrenByName(ClientConfig.socksProxy);
                StartTool.KillProcessAndChildrenByName(mProcessName);
            });
        }

        /// <summary>
        /// 第一次返回的线路Url
        /// </summary>
        /// <returns></returns>
        public override UriInfo GetStartUpUri()
        {
            // Returns the shared uriInfoHandle itself, while GetStartUpProxyUrl hands out a clone.
            return uriInfoHandle;
        }

        /// <summary>
        /// Posts primaryCommand.HttpUrl as request_url to initIpUrl with a 3 second timeout and
        /// hands the returned line text to act. A null reply, status 404 or 501, or an empty body
        /// returns without calling act. An illegal command calls act with the failure message
        /// unless mNoReplay is set. Exceptions are only logged.
        /// </summary>
        private void RequestInitialLine(string msg, Action<string> act)
        {
            LogEx.d(TAG, msg);
            var cli_Info = JsonConvert.SerializeObject(primaryCommand);
            //传递request
            LogEx.d(TAG, cli_Info);

            try
            {
                Hashtable hs = new Hashtable();
                hs.Add("request_url", primaryCommand.HttpUrl);

                LogEx.d(TAG, "ClientConfig.initIpUrl " + ClientConfig.initIpUrl + "confType:0");

                var callInfo = HttpWebResponseUtility.HttpPost(ClientConfig.initIpUrl, new UriInfo(ClientConfig.initIpUrl, 443.ToString()), hs, null, timeoutSecond: 3);

                LogEx.d(TAG, "callInfo" + callInfo);
                if (callInfo == null)
                {
                    LogEx.d(TAG, "No call_info!");
                    return;
                }
                LogEx.d(TAG, "No initial call_info!" + JsonConvert.SerializeObject(callInfo));
                if (callInfo == null || callInfo.StatusCode == HttpStatusCode.NotFound || callInfo.StatusCode == HttpStatusCode.NotImplemented)
                {
                    LogEx.d(TAG, "No initial call_info!");
                    return;
                }
                var return_json = callInfo.Content;
                if (return_json == null || return_json.Trim() == "")
                {
                    LogEx.d(TAG, "No initial call_info!");
                    return;
                }
                // The vpn log is written before the legality check, so it records the config map
                // even when the reply is then rejected.
                Utils.WriteFileSave(Utils.GetAppPath(Utils.GetMyDocuments(), "superBrowser", "logs", "vpn.log"), GroupProxyLogPath());
                if (!Utils.CommandIsLegal(return_json))
                {
                    LogEx.d(TAG, "No initial call_info!" + return_json);
                    if (!mNoReplay)
                    {
                        act(m2s_fail(FeedBackConfig.INIT_NO_REPONSE));
                    }
                    return;
                }


                LogEx.d(TAG, "2 %" + return_json + "|2");

                // Strips one pair of surrounding quotes from a JSON-encoded string reply. Example:
                // "\"abc\"" becomes abc.
                if (return_json.StartsWith("\"") && return_json.EndsWith("\""))
                    return_json = return_json.Substring(1, return_json.Length - 2);

                // The reply is stored in the shared Local.channel_json_similar before act runs.
                // succ_count grows only after act returns without throwing.
                Local.channel_json_similar = return_json;
                act(Local.channel_json_similar);
                Local.succ_count += 1;
            }
            catch (Exception e)
            {
                LogEx.d(TAG, "", e);
            }
        }
        /// <summary>
        /// Builds a debug dump of the three maps. Accelerate names are joined with no separator,
        /// and each config adds its ConfigData line.
        /// </summary>
        private void LogChannelState()
        {
            var info = "";
            info += "加速列表\n";
            foreach (KeyValuePair<string, AccelerateConfig> item in mAccelerate)
            {
                info += item.Value.Name;
            }
            info += "\n线路映射\n";
            foreach (KeyValuePair<string, NetworkRelayChanenl> item in mLineMap)
            {
                info += item.Key + "\n";
            }
            info += "代理配置表\n";
            foreach (KeyValuePair<string, BaseConfig> item in mProxyConfigMap)
            {
                info += item.Value.ConfigData + "\n";
            }

            LogEx.d(TAG, info);
        }

        /// <summary>
        /// Logs every relay twice, once with HttpUri and once with HttpsUri, with the current sizes
        /// of both maps appended to each line.
        /// </summary>
        private void LogOpenedLines()
        {
            mLineMap.Select(networkRelayChanenl => new
            {
                networkRelayChanenl,
                httpUri = networkRelayChanenl.Value.HttpUri
            }).ToList().ForEach(_param1 => LogEx.d(TAG,
                                                   $"http://{_param1.httpUri.Address}:{_param1.httpUri.Port}  已经通了！{mLineMap.Count}加速链接属性配置数量:{mProxyConfigMap.Count}"));

            mLineMap.Select(networkRelayChanenl => new
            {
                networkRelayChanenl,
                httpsUri = networkRelayChanenl.Value.HttpsUri
            }).ToList().ForEach(_param1 => LogEx.d(TAG,
                                                   $"http://{_param1.httpsUri.Address}:{_param1.httpsUri.Port}  已经通了！{mLineMap.Count}加速链接属性配置数量:{mProxyConfigMap.Count}"));
        }

        private JArray SSHGetLine(string configInfoStr)
        {

            var configInfo = new JArray();

            JArray servers = (JArray)JsonConvert.DeserializeObject<IDictionary>(configInfoStr)["servers"];
            JArray free_mode = (JArray)JsonConvert.DeserializeObject<IDictionary>(configInfoStr)["free_mode"];
            string node = "";
            if (IsVipUser)
            {
                JArray vip_nodes = (JArray)JsonConvert.DeserializeObject<IDictionary>(configInfoStr)["vip_nodes"];
                Random random = new Random();
                int chosen = random.Next(vip_nodes.Count);
                node = free_mode[0][$"{ProxyInfo.IDC.ToLower()}{vip_nodes[chosen]}"] + "";
            }
            else
            {
                node = free_mode[0][ProxyInfo.IDC.ToLower()] + "";
            }
            JObject configInfo2 = new JObject
            {
                ["node"] = node,
                ["key"] = ClientConfig.keyAwm2,
                ["host"] = "127.0.0.1",
                ["network"] = "tcp",
                ["filter"] = "out",
                ["success_timeout"] = ClientConfig.httpSuccessTimeout,
                ["failure_timeout"] = ClientConfig.httpFailureTimeout,
                ["last_ports"] = ""
            };
            return new JArray()
            {
                servers,
                configInfo2
            };
        }

        /// <summary>
        /// Static, so Start is serialised across every GroupChannel instance, not only within one.
        /// </summary>
        private static object loc = new object();
        /// <summary>
        /// Supplies the IDC, account, password, token and package names that Start and
        /// GetLineAndType read.
        /// </summary>
        private ProxyInfo proxyInfo;
        /// <summary>
        /// The launched tool's Process object, set in Start. It is cleared on a failed launch and
        /// on the exits that close the process.
        /// </summary>
        private Process mProcess;
        private UriInfo startUri;
        private Action startAction;
    }
}
