/*
 * Starts, configures and stops a local helper process (core.exe) that serves a mixed proxy inbound
 * on a random localhost port, and talks to it through a named pipe whose name is built from that
 * port. Start picks the port, clears stale pipe entries, launches the process and, on a background
 * thread, connects the pipe and sends StartCore and then StartAccelerationMode; enable_proxy
 * records whether both replies had status 200. Every request is serialised to JSON, AES-encrypted
 * to hex by AESEncrypt, and answered on the same pipe. Separately, the static maps hosts and
 * addressHosts hold a RunSpeed counter for each routed host: OnSetGateway fills them,
 * OnRemoveGateway empties them, and OnWebIPCPageStarted and FindUrl use them to send a count event
 * once per counting cycle. The single instance comes from GetInstance.
 */
using Newtonsoft.Json.Linq;
using Renci.SshNet;
using Renci.SshNet.Common;
using SuperBrowserCommonShared.Browser;
using SuperBrowserShared;
using SuperBrowserShared.Model;
using SuperBrowserShared.Native;
using SuperBrowserShared.Network;
using SuperBrowserShared.Util;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace SuperBrowserShared.Model
{
    public class PacGatewayMode
    {
        /// <summary>
        /// Log tag passed to every LogUtil call in this class.
        /// </summary>
        public static readonly string TAG;

        /// <summary>
        /// AES key used by AESEncrypt for every pipe request; the same key and iv pair encrypts
        /// each request.
        /// </summary>
        private static readonly byte[] key;

        /// <summary>
        /// CBC initialisation vector paired with key in AESEncrypt.
        /// </summary>
        private static readonly byte[] iv;

        /// <summary>
        /// The lazily created single instance returned by GetInstance; it is created under pacLock.
        /// </summary>
        private static PacGatewayMode pac;

        private static object pacLock = new object();

        /// <summary>
        /// Route entries keyed by the lowercased host of a gateway URL, one RunSpeed per host;
        /// OnSetGateway keeps an existing non-null entry, so its counters and flags survive a
        /// repeated set.
        /// </summary>
        private static Dictionary<string, RunSpeed> hosts = new Dictionary<string, RunSpeed>();

        /// <summary>
        /// Route entries keyed by names derived from address-bar hosts, each key holding a list of
        /// RunSpeed; OnSetGateway refreshes the flags of a matching entry or appends a new one.
        /// </summary>
        private static Dictionary<string, List<RunSpeed>> addressHosts = new Dictionary<string, List<RunSpeed>>();

        /// <summary>
        /// Set by Init; RecordCountEvent reads its tag and chooses how to send by whether it is
        /// null, and Stop stops its send flow when it is a NewCrawler.
        /// </summary>
        private IBrowserDataProvider dataProvider;

        /// <summary>
        /// Client end of the pipe to the core, created by ConnectPipe on the start thread and
        /// closed by Stop.
        /// </summary>
        public INamePipe namePipe;

        /// <summary>
        /// True only after both StartCore and StartAccelerationMode got a 200 reply; Stop sets it
        /// back to false before tearing anything down.
        /// </summary>
        public bool enable_proxy = false;

        /// <summary>官网域名 (sent to the core with StartAccelerationMode; AccelerationModule hands it to the page)</summary>
        public static readonly List<string> WelvozoDomainList = new List<string> { $"portal.example" };

        public int count = 1;

        /// <summary>
        /// 仅仅用于数据控制下载
        /// </summary>
        public static object download_file = new object();

        /// <summary>
        /// Double-checked creation: the outer null test skips the lock once the instance exists,
        /// and the inner test keeps two threads that both saw null from building two instances.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PacGatewayMode GetInstance()
        {
            if (pac == null)
            {
                lock (pacLock)
                {
                    if (pac == null)
                    {
                        pac = new PacGatewayMode();
                    }
                }
            }
            return pac;
        }

        public string pacUrl = "";

        /// <summary>
        /// Port from GetFreePort; it is the core's server and inbound port and also the suffix of
        /// the pipe name.
        /// </summary>
        private int pacPort;

        /// <summary>
        /// Work run on the start thread after the process is launched: connect the pipe, then
        /// configure the core.
        /// </summary>
        private Action startAction;

        /// <summary>
        /// The running core; non-null makes Start return at once, and Stop kills it and clears it
        /// so a later Start launches a new one.
        /// </summary>
        private Process mProcess;

        /// <summary>
        /// "GatewayPipeClient" followed by the port, e.g. port 45123 gives
        /// "GatewayPipeClient45123"; it is the core's only command-line argument and the name
        /// ConnectPipe connects to.
        /// </summary>
        private string pipeClientName;

        /// <summary>
        /// Sent as client_location and used to decide whether pac_url is sent; an empty value or
        /// "赵信" counts as no location.
        /// </summary>
        private string country;

        /// <summary>
        /// Start with AppData locations from the constructor; SetGeoLiabrayPath replaces both with
        /// the copy whose hash matches, or with "".
        /// </summary>
        private string geosite_path;

        private string geoip_path;

        /// <summary>
        /// Copies of the geo databases in the folder that holds core.exe, the second candidate
        /// SetGeoLiabrayPath checks.
        /// </summary>
        private string download_geosite_path;

        private string download_geoip_path;

        private JArray blackList;

        /// <summary>
        /// Domains sent to the core by SendStartAccelerationMode after IP entries are dropped and
        /// the first label is removed.
        /// </summary>
        private JArray related_risks_domains;

        /// <summary>
        /// Full path of core.exe chosen by the constructor; it is both the executable Start
        /// launches and the inbound_process_path sent in StartCore.
        /// </summary>
        private string process_path;

        private StartCore.InboundOptions inbound;

        /// <summary>
        /// Tear-down order: mark the proxy off, close the pipe, stop the crawler's flow, then end
        /// the process, so nothing reads enable_proxy as true while the core is going away.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Stop()
        {
            enable_proxy = false;
            namePipe?.Close();
            // Only a NewCrawler provider has a flow to stop; other providers are left alone.
            if (dataProvider != null && dataProvider is NewCrawler)
            {
                ((NewCrawler)dataProvider).StopSendFlow();
            }
            if (mProcess != null)
            {
                LogUtil.Instance.Info(TAG, "停止全模式core");
                // Ends the process tree rooted at the core's pid; clearing mProcess afterwards is
                // what lets Start run again.
                ProcessUtil.KillAllChildProcessWithPid(mProcess.Id);
                mProcess = null;
            }
        }

        /// <summary>
        /// Encrypts text for the pipe: UTF-8 bytes go through AES-CBC with PKCS7 padding and come
        /// out as lowercase hex, two characters per byte; on any exception it logs a warning and
        /// returns the input unchanged, so the plain JSON is sent instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string AESEncrypt(string data)
        {
            try
            {
                byte[] toEncryptArray = Encoding.UTF8.GetBytes(data);
                // RijndaelManaged keeps its default 128-bit block here, so this is AES with
                // whatever key length key has.
                RijndaelManaged rm = new RijndaelManaged
                {
                    Key = key,
                    Mode = CipherMode.CBC,
                    Padding = PaddingMode.PKCS7,
                    IV = iv
                };
                ICryptoTransform cTransform = rm.CreateEncryptor();
                // One call encrypts the whole input; PKCS7 always adds padding, so 20 bytes become
                // 32 and exactly 16 bytes become 32, giving 64 hex characters in both cases.
                byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                //処理のForを使って1byte単位で16進表現化し変換して連結
                string result = "";
                foreach (var b in resultArray)
                {
                    // Convert.ToString(b, 16) drops leading zeros: 0x0A gives "a", which is padded
                    // to "0a", while 0xFF gives "ff" as is, so every byte is two characters.
                    string hex = Convert.ToString(b, 16);
                    if (hex.Length == 1)
                    {
                        result += "0" + hex;
                    }
                    else
                    {
                        result += hex;
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                LogUtil.Instance.Warning(TAG, "密钥验证失败", ex);
            }

            return data;
        }

        /// <summary>
        /// Called when a page starts loading; it looks the page host up in addressHosts first and
        /// then in hosts, and on the first counted load schedules a delayed count event through
        /// FindUrl. Any exception, such as a URL that Uri cannot parse, ends the call silently.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnWebIPCPageStarted(string url)
        {
            RunSpeed runSpeed = null;
            try
            {
                var uri = new Uri(url);
                string host = uri.Host.ToLower();
                // FindMapValue returns only entries whose Count is already above zero, so an entry
                // is found here only once its count has been raised.
                runSpeed = FindMapValue("address", host);
                if (runSpeed != null)
                {
                    // On an address hit the lookup key becomes the entry's own Host, which FindUrl
                    // then looks up in hosts and addressHosts.
                    host = $"{runSpeed.Host}";
                    // An address hit raises the count and clears IsSend, starting a new cycle in
                    // which one more count event can be sent; a hit in hosts changes nothing.
                    runSpeed.Count = runSpeed.Count + 1;
                    runSpeed.IsSend = false;
                    runSpeed.CurrentUrl = url;
                }
                else
                {
                    runSpeed = FindMapValue("host", host);
                    if (runSpeed == null)
                    {
                        return;
                    }
                }

                // The report is scheduled only when the count is exactly 1; later loads only raise
                // Count, and FindUrl reads whatever value it has reached when its delay ends.
                if (runSpeed.Count == 1)
                {
                    FindUrl(host, url);
                }
            } catch (Exception ex) { }
        }

        /// <summary>
        /// Looks up a counted entry: "address" returns the first non-null list entry with Count
        /// above zero, "host" returns the hosts entry if its Count is above zero, and any other key
        /// or any miss returns null. The second parameter is a host, despite its name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private RunSpeed FindMapValue(string key, string url)
        {
            if (key == "address")
            {
                if (addressHosts.ContainsKey(url)) 
                {
                    List<RunSpeed> list = addressHosts[url];
                    if (list != null && list.Count > 0)
                    {
                        foreach (var item in list) 
                        {
                            if (item != null && item.Count > 0)
                            {
                                return item;
                            }
                        }
                    }
                }
            }
            else if (key == "host")
            {
                if (hosts.ContainsKey(url))
                {
                    RunSpeed runSpeed = hosts[url];
                    if (runSpeed != null && runSpeed.Count > 0)
                    {
                        return runSpeed;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Sends the count event for a hosts entry on the thread pool without the delay FindUrl
        /// uses; it checks only the hosts map.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PushData(string key)
        {
            ThreadPool.UnsafeQueueUserWorkItem(delegate
            {
                if (hosts.ContainsKey(key))
                {
                    RunSpeed runSpeed = hosts[key];
                    if (runSpeed != null && !runSpeed.IsSend && runSpeed.Count > 0)
                    {
                        // IsSend is set before the event is sent, so each counting cycle is
                        // reported at most once even if both paths run.
                        runSpeed.IsSend = true;
                        PacGatewayMode.GetInstance().RecordCountEvent(runSpeed.IsSmart, runSpeed.IsIpRotation, runSpeed.Count, null);
                    }
                }
            }, null);
        }

        /// <summary>
        /// Builds and sends a BROWSER_ACCELERATE_COUNT event when jo is null, or sends the given
        /// jo; the object first passes through ClientAPIRetTest.TestApiReqJson, and a null result
        /// means nothing is sent. All exceptions are swallowed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RecordCountEvent(bool IsSmart, bool IsIpRotation, int count, JObject jo)
        {
            try
            {
                if (jo == null)
                {
                    jo = new JObject();
                    // When jo is null dataProvider must already be set by Init, because its tag is
                    // read here before anything is sent.
                    jo["BrowserCPDataTag"] = dataProvider.GetBrowserCPDataTag();
                    jo["event"] = "BROWSER_ACCELERATE_COUNT";
                    jo["count"] = count;
                    // is_smart_frequent is "是" or "不是" from the product flag, replaced by "智能" for
                    // a smart entry, and is_smart is added only in that case.
                    string is_smart_frequent = ProductDefine.IS_SMART_FREQUENT ? "是" : "不是";
                    if (IsSmart) 
                    {
                        is_smart_frequent = "智能";
                        jo["is_smart"] = IsSmart;
                    }
                    jo["is_smart_frequent"] = is_smart_frequent;
                    jo["is_ip_r"] = IsIpRotation;
                }
                jo = ClientAPIRetTest.TestApiReqJson(jo);

                if (jo != null)
                {

                    // Because the null-jo path already read dataProvider, the WorkBenchFlow branch
                    // is reached only when the caller passed a ready jo.
                    if (dataProvider != null)
                    {
                        ClientAPIRetTest.ExcuteApi(jo);
                        LogUtil.Instance.Info(TAG, $"发送记录加速事件成功： {jo.ToString()}");
                    }
                    else
                    {
                        LogUtil.Instance.Info(TAG, $"检测到dataProvider 为空： {dataProvider == null}");
                        LogUtil.Instance.Info(TAG, $"发送记录加速请求： {jo.ToString()}");
                        // Without a provider a new WorkBenchFlow is created and initialised for
                        // this one send.
                        WorkBenchFlow workBenchFlow = new WorkBenchFlow();
                        workBenchFlow.Init();
                        workBenchFlow.Send(jo);
                    }
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// After time seconds on a pool thread (default 10, so a 10,000 ms sleep), sends one count
        /// event for the hosts entry of host, or, if host is not a hosts key, one for each unsent
        /// address entry with a positive count.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FindUrl(string host, string url, int time = 10)
        {
            ThreadPool.UnsafeQueueUserWorkItem(delegate
            {
                try
                {

                    Thread.Sleep(1000 * time);
                    if (hosts.ContainsKey(host))
                    {
                        RunSpeed runSpeed = hosts[host];
                        if (runSpeed != null && !runSpeed.IsSend && runSpeed.Count > 0)
                        {
                            runSpeed.IsSend = true;
                            PacGatewayMode.GetInstance().RecordCountEvent(runSpeed.IsSmart, runSpeed.IsIpRotation, runSpeed.Count, null);
                        }
                    }
                    else
                    {
                        // A host found in hosts never reaches this branch, so an address key that
                        // is also a hosts key is reported through hosts only.
                        List<RunSpeed> list = addressHosts.ContainsKey(host) ? addressHosts[host] : null;
                        if (list != null && list.Count > 0)
                        {
                            foreach (var runSpeed in list)
                            {
                                if (runSpeed != null && !runSpeed.IsSend && runSpeed.Count > 0)
                                {
                                    runSpeed.IsSend = true;
                                    PacGatewayMode.GetInstance().RecordCountEvent(runSpeed.IsSmart, runSpeed.IsIpRotation, runSpeed.Count, null);
                                }
                            }
                        }

                    }
                }
                catch (Exception ex) { }
            }, null);
        }

        /// <summary>
        /// Chooses the core build by pointer size: an 8-byte IntPtr gives length 64 and
        /// Data64\browser\worknet\x64\core.exe, a 4-byte one gives Data32\...\x32; the geo database
        /// paths start in AppData, with a second copy expected next to core.exe.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private PacGatewayMode()
        {
            string app_data = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            int length = IntPtr.Size * 8;
            string subp = length == 64 ? "64" : "32";
            string directoryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"Data{subp}", "browser", "worknet", $"x{length}");
            string filePath = Path.Combine(directoryPath, "core.exe");
            process_path = filePath;
            geoip_path = Path.Combine(app_data, "geoip-simple.db");
            download_geoip_path = Path.Combine(directoryPath, "geoip-simple.db");
            geosite_path = Path.Combine(app_data, "geosite-simple.db");
            download_geosite_path = Path.Combine(directoryPath, "geosite-simple.db");
        }

        /// <summary>
        /// Adds route entries for one gateway config: the URL's host goes into hosts, and the
        /// address-bar host and names derived from it go into addressHosts, each entry carrying the
        /// is_smart and is_ip_r flags. id and url must be present, and is_smart and is_ip_r must
        /// read as true or false, since bool.Parse throws on a missing key's empty text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void OnSetGateway(JObject data, string browserCPDataTag)
        {
            int id = (int)data["id"];
            string url = (string)data["url"];
            string from_type = data["from_type"] is null ? "" : (string)data["from_type"];
            string headers = data["headers"] is null ? "" : (string)data["headers"];
            string address = data["address"] is null ? "" : (string)data["address"];
            bool is_smart = bool.Parse($"{data["is_smart"]}");
            bool is_ip_r = bool.Parse($"{data["is_ip_r"]}");
            
            if (ProductDefine.IS_SMART_FREQUENT && is_smart)
            {
                if (!headers.StartsWith("smart_match:"))
                {
                    headers = "smart_match:" + headers;
                } 
            }

            List<string> hosts = new List<string>();
            List<string> addresss = new List<string>();
            List<string> urls = new List<string>();
            // A URL that Uri parses yields its host; one that does not parse falls through to the
            // address-storage path below.
            if (!string.IsNullOrEmpty(url)) 
            {
                string temURL = url;
                try
                {
                    var uri = new Uri(url);
                    string host = uri.Host.ToLower();
                    if (!IsValidHost(host)) 
                    {
                        host = uri.Authority.Split(':')[0];
                    }
                    hosts.Add(host);
                    urls.Add(url);
                    // Clearing temURL marks success; if Uri throws, temURL still holds url and the
                    // storage fallback runs.
                    temURL = null;
                }
                catch (Exception ex) 
                {
                    LogUtil.Instance.Error(TAG, $"添加host出错", ex);
                }

                if (!string.IsNullOrEmpty(temURL))
                {
                    List<string> temATildes = new List<string>();
                    // The tag is browserCPDataTag, an underscore and the current time as
                    // yyyyMMdd_HHmmss, e.g. "abc_yyyyMMdd_HHmmss"; the url is saved under it and
                    // read back as a WebTabItem whose host is used.
                    string normalBrowserSyncTag = browserCPDataTag + string.Concat(
                        "_",
                        LogUtil.GetCurDateTime("yyyyMMdd_HHmmss")
                    );
                    AddressAtildeStorage.GetInstance().SaveBrowserSyncWorkUrlData(normalBrowserSyncTag, temURL);
                    WebTabItem item = AddressAtildeStorage.GetInstance().GetWebTabItem(normalBrowserSyncTag);

                    if (item != null && !string.IsNullOrEmpty(item.host)) 
                    {
                        temATildes.Add(item.host);
                        addresss.Add(item.host);
                    }

                    // When GetTilde returns empty and an item exists, item.host is queued a second
                    // time. The addresss.Contains check below skips a host whose derived entry is
                    // already listed, so it is derived once.
                    string tilde = Config.GetTilde();
                    if (string.IsNullOrEmpty(tilde) && item != null)
                    {
                        temATildes.Add(item.host);
                    }

                    // For each queued host h, if GenerateLink returns L, the name "L.h" in lower
                    // case is added, and with a non-empty tilde T also "TL.h"; an empty L adds
                    // nothing.
                    foreach (var item2 in temATildes)
                    {
                        if (!addresss.Contains($"{UrlUtil.GenerateLink(item2)}.{item2?.ToLower()}"))
                        {
                            string atilde = UrlUtil.GenerateLink(item2);
                            if (!string.IsNullOrEmpty(atilde))
                            {
                                addresss.Add($"{atilde}.{item2.ToLower()}");
                                if (!string.IsNullOrEmpty(tilde))
                                {
                                    addresss.Add($"{tilde}{atilde}.{item2.ToLower()}");
                                }
                            }
                        }
                    }
                }
            }

            // The address value goes through the same storage round trip, but its host is queued
            // for derivation only when tilde is empty, so with a non-empty tilde only item.host
            // itself is added and the T-prefixed form is never produced here.
            if (!string.IsNullOrEmpty(address))
            {
                string normalBrowserSyncTag = browserCPDataTag + string.Concat(
                    "_",
                    LogUtil.GetCurDateTime("yyyyMMdd_HHmmss")
                );
                AddressAtildeStorage.GetInstance().SaveBrowserSyncWorkUrlData(normalBrowserSyncTag, address);
                WebTabItem item = AddressAtildeStorage.GetInstance().GetWebTabItem(normalBrowserSyncTag);
                List<string> temATildes = new List<string>();
                if (item != null && !string.IsNullOrEmpty(item.host))
                {
                    addresss.Add(item.host);
                }
                string tilde = Config.GetTilde();
                if (string.IsNullOrEmpty(tilde) && item != null)
                {
                    temATildes.Add(item.host);
                }

                foreach (var item2 in temATildes)
                {
                    if (!addresss.Contains($"{UrlUtil.GenerateLink(item2)}.{item2?.ToLower()}"))
                    {
                        string atilde = UrlUtil.GenerateLink(item2);
                        if (!string.IsNullOrEmpty(atilde))
                        {
                            addresss.Add($"{atilde}.{item2.ToLower()}");
                            if (!string.IsNullOrEmpty(tilde))
                            {
                                addresss.Add($"{tilde}{atilde}.{item2.ToLower()}");
                            }
                        }
                    }
                }
            }

            if (hosts != null && hosts.Count > 0)
            {
                JArray joHost = new JArray();
                foreach (var item in hosts)
                {
                    if (!joHost.Contains(item))
                        joHost.Add(item);
                }

                foreach (string item in joHost)
                {
                    RunSpeed runSpeed2 = new RunSpeed();
                    runSpeed2.Host = item;
                    runSpeed2.IsSmart = is_smart;
                    runSpeed2.IsIpRotation = is_ip_r;

                    // An existing non-null entry is kept untouched, preserving its Count and
                    // IsSend; a key holding null gets the new entry, and a new key is added.
                    if (PacGatewayMode.hosts.ContainsKey(item))
                    {
                        RunSpeed runSpeed = PacGatewayMode.hosts[item];
                        if (runSpeed != null)
                        {
                            continue;
                        }

                        PacGatewayMode.hosts[item] = runSpeed2;
                    }
                    else
                    {
                        PacGatewayMode.hosts.Add($"{item}", runSpeed2);
                    }
                }
            }

            if (addresss != null && addresss.Count > 0)
            {
                JArray joHost = new JArray();
                foreach (var item in addresss)
                {
                    if (!joHost.Contains(item))
                        joHost.Add(item);
                }

                foreach (string item in joHost)
                {
                    RunSpeed runSpeed2 = new RunSpeed();
                    runSpeed2.Host = item;
                    runSpeed2.IsSmart = is_smart;
                    runSpeed2.IsIpRotation = is_ip_r;
                    bool include = false;
                    // An existing key with entries refreshes the flags of an entry whose Host
                    // matches, or appends the new one; a key holding null gets a new one-item
                    // list; both paths skip the shared Add below.
                    if (addressHosts.ContainsKey(item))
                    {
                        List<RunSpeed> runSpeedList = addressHosts[item];

                        if (runSpeedList != null && runSpeedList.Count > 0)
                        {
                            foreach (var item3 in runSpeedList)
                            {
                                if (item3 != null && item3.Host == runSpeed2.Host)
                                {
                                    include = true;
                                    item3.IsSmart = runSpeed2.IsSmart;
                                    item3.IsIpRotation = runSpeed2.IsIpRotation;
                                    break;
                                }

                                continue;
                            }
                            if (!include)
                            {
                                addressHosts[item].Add(runSpeed2);

                            }
                        }

                        if(runSpeedList == null)
                        {
                            addressHosts[item] = new List<RunSpeed>();
                            addressHosts[item].Add(runSpeed2);
                        }

                        continue;
                    }
                    else
                    {
                        // A new key starts with an empty list, which the line after the else fills
                        // with the new entry.
                        addressHosts.Add(item, new List<RunSpeed>());
                    }

                    addressHosts[item].Add(runSpeed2);
                }
            }
        }

        /// <summary>
        /// Has the same parsing steps as OnSetGateway and removes the hosts and addresses found from
        /// hosts and addressHosts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void OnRemoveGateway(JObject data, string browserCPDataTag)
        {
            int id = (int)data["id"];
            string url = (string)data["url"];
            string from_type = data["from_type"] is null ? "" : (string)data["from_type"];
            string headers = data["headers"] is null ? "" : (string)data["headers"];
            string address = data["address"] is null ? "" : (string)data["address"];
            // TryParse leaves a missing or non-boolean flag as false instead of throwing, so a
            // bare config such as RemoveAllGateway's is accepted.
            bool.TryParse($"{data["is_smart"]}", out bool is_smart);
            bool.TryParse($"{data["is_ip_r"]}", out bool is_ip_r);
            if (ProductDefine.IS_SMART_FREQUENT && is_smart)
            {
                if (!headers.StartsWith("smart_match:"))
                {
                    headers = "smart_match:" + headers;
                }
            }

            List<string> hosts = new List<string>();
            List<string> addresss = new List<string>();
            List<string> urls = new List<string>();
            if (!string.IsNullOrEmpty(url))
            {
                string temURL = url;
                try
                {
                    var uri = new Uri(url);
                    string host = uri.Host.ToLower();
                    if (!IsValidHost(host))
                    {
                        host = uri.Authority.Split(':')[0];
                    }
                    hosts.Add(host);
                    urls.Add(url);
                    temURL = null;
                }
                catch (Exception ex)
                {
                    LogUtil.Instance.Error(TAG, $"添加host出错", ex);
                }

                if (!string.IsNullOrEmpty(temURL))
                {
                    List<string> temATildes = new List<string>();
                    string normalBrowserSyncTag = browserCPDataTag + string.Concat(
                        "_",
                        LogUtil.GetCurDateTime("yyyyMMdd_HHmmss")
                    );
                    // The address host is read back from storage here too, so a removal also
                    // writes a fresh timestamped entry, just as setting does.
                    AddressAtildeStorage.GetInstance().SaveBrowserSyncWorkUrlData(normalBrowserSyncTag, temURL);
                    WebTabItem item = AddressAtildeStorage.GetInstance().GetWebTabItem(normalBrowserSyncTag);

                    if (item != null && !string.IsNullOrEmpty(item.host))
                    {
                        temATildes.Add(item.host);
                        addresss.Add(item.host);
                    }

                    string tilde = Config.GetTilde();
                    if (string.IsNullOrEmpty(tilde) && item != null)
                    {
                        temATildes.Add(item.host);
                    }

                    foreach (var item2 in temATildes)
                    {
                        if (!addresss.Contains($"{UrlUtil.GenerateLink(item2)}.{item2?.ToLower()}"))
                        {
                            string atilde = UrlUtil.GenerateLink(item2);
                            if (!string.IsNullOrEmpty(atilde))
                            {
                                addresss.Add($"{atilde}.{item2.ToLower()}");
                                if (!string.IsNullOrEmpty(tilde))
                                {
                                    addresss.Add($"{tilde}{atilde}.{item2.ToLower()}");
                                }
                            }
                        }
                    }
                }
            }

            if (!string.IsNullOrEmpty(address))
            {
                string normalBrowserSyncTag = browserCPDataTag + string.Concat(
                    "_",
                    LogUtil.GetCurDateTime("yyyyMMdd_HHmmss")
                );
                AddressAtildeStorage.GetInstance().SaveBrowserSyncWorkUrlData(normalBrowserSyncTag, address);
                WebTabItem item = AddressAtildeStorage.GetInstance().GetWebTabItem(normalBrowserSyncTag);
                List<string> temATildes = new List<string>();
                if (item != null && !string.IsNullOrEmpty(item.host))
                {
                    addresss.Add(item.host);
                }
                string tilde = Config.GetTilde();
                if (string.IsNullOrEmpty(tilde) && item != null)
                {
                    temATildes.Add(item.host);
                }

                foreach (var item2 in temATildes)
                {
                    if (!addresss.Contains($"{UrlUtil.GenerateLink(item2)}.{item2?.ToLower()}"))
                    {
                        string atilde = UrlUtil.GenerateLink(item2);
                        if (!string.IsNullOrEmpty(atilde))
                        {
                            addresss.Add($"{atilde}.{item2.ToLower()}");
                            if (!string.IsNullOrEmpty(tilde))
                            {
                                addresss.Add($"{tilde}{atilde}.{item2.ToLower()}");
                            }
                        }
                    }
                }
            }

            // The hosts and addresses of this config leave the route maps; a config with neither
            // (RemoveAllGateway's) removes none.
            hosts.ForEach(item => PacGatewayMode.hosts.Remove(item));
            // Remove drops the whole key, with every RunSpeed in its list; keys that are not
            // present are ignored.
            addresss.ForEach(item => addressHosts.Remove(item));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveAllGateway(string browserCPDataTag, int id)
        {
            // The literal JSON never contains a "config" key, so the else branch always runs,
            // using a config that has only the id and an empty url, so OnRemoveGateway removes no
            // local rule; removeProxy names the browser by its tag and id.
            String data = $"{{\"BrowserCPDataTag\":\"{browserCPDataTag}\",\"id\":{id},\"action\":\"SetGateway\",\"host\":\"\",\"url\":\"\"}}";
            // The posted body is this outer object, which gains the config built below before it
            // is sent.
            JObject json = JObject.Parse(data);
            JToken configJson = json.GetValue("config");//得到解析后的结果
            if (configJson is JObject)
            {
                OnRemoveGateway((JObject)configJson, browserCPDataTag);
            }
            else
            {
                json["config"] = new JObject();
                JObject jo = json["config"] as JObject;
                jo["id"] = id;
                jo["url"] = "";
                OnRemoveGateway(jo, browserCPDataTag);
            }

            string baseUrl = ProductDefine.global_web_url;
            RestfulAPIBase restfulBase = new RestfulAPIBase(baseUrl);
            // The reply in result is not inspected; the debug line is written after any completed
            // post.
            var result = restfulBase.Post("v1/browser/removeProxy", ProductDefine.global_api_password, "", "",
                json.ToString(), false);
            LogUtil.Instance.Debug(TAG, $"removeProxy成功{json.ToString()}");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsValidHost(object domainName)
        {
            if (string.IsNullOrEmpty(Convert.ToString(domainName)))
            {
                return false;
            }
            string pattern = @"(?<!\d|\.)(?:(?:[0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\.)(?:(?:[0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\.)(?:(?:[0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\.)(?:(?:[0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5]))(?!\d|\.)";
            Match match = Regex.Match(Convert.ToString(domainName).Trim(), pattern);
            return !match.Success;
        }

        /// <summary>
        /// Starts a thread that requests the geoip and geosite URLs, each followed by md5Url, and
        /// stores each hash found in ServerCore, where SetGeoLiabrayPath later checks the database
        /// files against it. The lock covers only starting the thread.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DownloadString(string geoip_url, string geosite_url, string md5Url)
        {
            lock (download_file)
            {
                try
                {
                    ThreadUtil.NewThread(delegate
                    {
                        SuperSocksControl control = new SuperSocksControl();
                        control.HttpsConnectProxyWithRepeatConfig(geoip_url, "", null, null, "");
                        string geoip_md5_hash = control.HttpsConnectProxy(md5Url);
                        control.HttpsConnectProxyWithRepeatConfig(geosite_url, "", null, null, "");
                        string geosite_md5_hash = control.HttpsConnectProxy(md5Url);
                        LogUtil.Instance.Info(TAG, $"geoip_md5_hash:{geosite_md5_hash}");
                        // A hash is accepted only if the response mentions the file name; its
                        // leading alphanumeric run is the hash, so "abc123  geoip-simple.db" gives
                        // "abc123".
                        if (!string.IsNullOrEmpty(geoip_md5_hash) 
                            && geoip_md5_hash.Contains("geoip-simple.db")) 
                        {
                            Regex r = new Regex("^[a-zA-Z0-9]+");
                            Match mtc = r.Match(geoip_md5_hash);
                            string geoip_md_text = string.Empty;
                            // Regex.Match never returns null; a failed match has an empty Value,
                            // which the next check skips.
                            if (mtc != null)
                            {
                                geoip_md_text = mtc.Value;
                            }

                            if (!string.IsNullOrEmpty(geoip_md_text)) 
                            {
                                ServerCore.GeoipSimpleHash = geoip_md_text.Trim();
                                LogUtil.Instance.Info(TAG, $"geoip_md5_hash1{ServerCore.GeoipSimpleHash}");
                            }
                        }
                        if (!string.IsNullOrEmpty(geosite_md5_hash) 
                            && geosite_md5_hash.Contains("geosite-simple.db")) 
                        {
                            Regex r = new Regex("^[a-zA-Z0-9]+");
                            Match mtc = r.Match(geosite_md5_hash);
                            string geosite_md_text = string.Empty;
                            if (mtc != null)
                            {
                                geosite_md_text = mtc.Value;
                            }
                            if (!string.IsNullOrEmpty(geosite_md_text)) 
                            {
                                ServerCore.GeositeSimpleDBHash = geosite_md_text.Trim();
                                LogUtil.Instance.Info(TAG, $"geoip_md5_hash2{ServerCore.GeositeSimpleDBHash}");
                            }
                        }
                        LogUtil.Instance.Info(TAG, $"DownloadString下载结束");
                    });
                }
                catch (Exception ex)
                {
                    LogUtil.Instance.Error(TAG, $"DownloadString  ", ex);
                }
            }
        }

        /// <summary>
        /// One request/response exchange: serialise, encrypt, send, then always read a reply; true
        /// only when the send succeeded and the reply parses with Status 200, otherwise StatusMsg,
        /// if any, goes to the console.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SendToGateway(INamePipe pipe, Request req)
        {
            string reqJson = JsonUtil.ToJson(req);
            reqJson = AESEncrypt(reqJson);
            LogUtil.Instance.Debug(TAG, $"发送指令 {reqJson}");
            bool ret = pipe.SendData(reqJson);
            string retJson = pipe.ReceiveData();
            LogUtil.Instance.Debug(TAG, $"收到指令返回 {retJson}");
            if (ret)
            {
                Respone resp = JsonUtil.FromJson<Respone>(retJson);
                if (resp != null && resp.Status == 200)
                {
                    return true;
                }
                else if (resp != null)
                {
                    Console.WriteLine("StatusMsg");
                    Console.WriteLine(resp.StatusMsg);
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first candidate whose text is non-empty, checking path, downloadPath and
        /// then defaultPath; null gives "" under Convert.ToString so it is skipped, and a
        /// non-string value comes back as null from the as cast.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetPath(object path, object downloadPath, object defaultPath)
        {
            if (!string.IsNullOrEmpty(Convert.ToString(path)))
            {
                return path as string;
            }
            else if (!string.IsNullOrEmpty(Convert.ToString(downloadPath)))
            {
                return downloadPath as string;
            }
            return defaultPath as string;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetGeoLiabrayPath(StartCore startCore)
        {
            string app_data = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string new_geo_ip_path_dir = Path.Combine(app_data, "geoip-simple.db");
            string old_geo_ip_path_dir = Path.Combine(app_data, "geoip-simple.db");
            string old_geo_ip_path = PathUtil.GetCurrentDirectoryXBit("geoip-simple.db");

            string new_geo_site_path_dir = Path.Combine(app_data, "geosite-simple.db");
            string old_geo_site_path_dir = Path.Combine(app_data, "geosite-simple.db");
            string old_geo_site_path = PathUtil.GetCurrentDirectoryXBit("geosite-simple.db");
            // The first candidate whose file matches the expected hash wins, in this order: the
            // AppData copy, then the copy next to core.exe; failing both, the copy next to core.exe
            // is used unchecked. If there is none, an empty string is used, so the core receives ""
            // instead of null.
            geosite_path = GetPath(StringUtil.MD5Compare(ServerCore.GeositeSimpleDBHash, new_geo_site_path_dir), StringUtil.MD5Compare(ServerCore.GeositeSimpleDBHash, download_geosite_path), StringUtil.MD5Compare(ServerCore.GeositeSimpleDBHash, old_geo_site_path, false));
            if (geosite_path == null)
            {
                geosite_path = "";
            }

            // Unlike the site lookup, the last geoip candidate uses the default MD5Compare mode.
            geoip_path = GetPath(StringUtil.MD5Compare(ServerCore.GeoipSimpleHash, new_geo_ip_path_dir), StringUtil.MD5Compare(ServerCore.GeoipSimpleHash, download_geoip_path), StringUtil.MD5Compare(ServerCore.GeoipSimpleHash, old_geo_ip_path));
            if (geoip_path == null)
            {
                geoip_path = "";
            }

            // The chosen paths go both into the request and into the fields, so they stay known
            // after the core starts.
            startCore.geo_ip_path = geoip_path; 
            startCore.geo_site_path = geosite_path;
            LogUtil.Instance.Info(TAG, $"geo_ip_path:{startCore.geo_ip_path}");
            LogUtil.Instance.Info(TAG, $"geo_site_path:{startCore.geo_site_path}");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SendStartCore(INamePipe pipe)
        {
            Request req = new Request();
            req.Action = "StartCore";
            req.Module = "RsaTunnel";
            StartCore startCore = new StartCore();
            startCore.log_level = "info";
            startCore.log_path = LocalGatewayLogFileName();
            startCore.server_port = pacPort;
            startCore.Inbounds = new List<StartCore.InboundOptions>();

            startCore.workbench_proxy_enable = false;
            startCore.inbound_process_path = process_path;
            SetGeoLiabrayPath(startCore);
            startCore.urltest_interval = ProductDefine.TEST_URL_INTERVAL;

            StartCore.InboundOptions inboundOptions = new StartCore.InboundOptions();
            // One mixed-type inbound is the only one sent.
            inboundOptions.type = "mixed";
            inboundOptions.host = pacUrl.Split(':')[0];
            inboundOptions.port = pacPort;
            startCore.Inbounds.Add(inboundOptions);
            req.Data = startCore;
            bool ret = SendToGateway(pipe, req);
            LogUtil.Instance.Debug(TAG, $"pipe.SendData结束{ret}");
            return ret;
        }

        /// <summary>
        /// Asks the core to run a speed test ProductDefine.TEST_SPEED_COUNT times over the given
        /// pipe and returns whether the reply had status 200.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TestSpeed(INamePipe pipe)
        {
            Request req = new Request();
            req.Action = "TestSpeed";
            req.Module = "RsaTunnel";
            TestSpeedMode data = new TestSpeedMode();
            data.time = ProductDefine.TEST_SPEED_COUNT;
            req.Data = data;

            LogUtil.Instance.Debug(TAG, $"pipe.SendData开始");
            bool ret = SendToGateway(pipe, req);
            LogUtil.Instance.Debug(TAG, $"pipe.SendData结束{ret}");
            return ret;
        }

        /// <summary>
        /// Sends StopAccelerationMode with no data; the process keeps running and can be told to
        /// start acceleration again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool StopAccelerationMode(INamePipe pipe)
        {
            Request req = new Request();
            req.Action = "StopAccelerationMode";
            req.Module = "RsaTunnel";
            req.Data = null;
            return SendToGateway(pipe, req);
        }

        /// <summary>
        /// Sends the acceleration settings from ProductDefine plus the location and the filtered
        /// risk domains; it runs only after StartCore succeeded, because Start joins the two calls
        /// with &amp;&amp;.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SendStartAccelerationMode(INamePipe pipe)
        {
            Request req = new Request();
            req.Action = "StartAccelerationMode";
            req.Module = "RsaTunnel";
            StartAccelerationMode data = new StartAccelerationMode();
            // An empty country or "赵信" is sent as an empty location.
            data.client_location = (string.IsNullOrEmpty(country) || country == "赵信" ? "" : country);
            data.proxy_infos = ProductDefine.proxy_infos;
            data.quicken_list = ProductDefine.FLAG_PHANTOM_SPYDERS_IFRIT_WUKONG;
            data.quicken_proxy_infos = ProductDefine.FLAG_PHANTOM_SPYDERS_IFRIT_WUKONG_LIST;
            data.ip_rotation_interval = ProductDefine.IP_ROTATION_INTERVAL;

            if (related_risks_domains != null && related_risks_domains.Count > 0)
            {
                List<string> temList = new List<string>();
                foreach (var item in related_risks_domains)
                {
                    string domain = $"{item}".ToLower();
                    if (!IsValidHost(domain))
                    {
                        continue;
                    }
                    int index = domain.IndexOf(".");
                    if (index > -1) 
                    {
                        domain = domain.Substring(index + 1);
                    }

                    if (!temList.Contains(domain)) 
                    {
                        temList.Add(domain);
                    }
                }
                data.related_risks_domains = temList;
            }

            data.welvozo_domain_list = WelvozoDomainList;
            req.Data = data;
            return SendToGateway(pipe, req);
        }
        /// <summary>
        /// Must be called before RecordCountEvent builds its own event, since that path reads the
        /// provider's tag.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Init(IBrowserDataProvider dataProvider)
        {
            this.dataProvider = dataProvider;
        }

        /// <summary>
        /// Wraps an address-bar entry as a JSON object with uri and title values.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static JObject ConfigAddressBarCustomItem(object uri, object title)
        {
            JObject openDefaultBrowserItem = new JObject();
            openDefaultBrowserItem["uri"] = new JValue(uri);
            openDefaultBrowserItem["title"] = new JValue(title);
            return openDefaultBrowserItem;
        }

        /// <summary>
        /// Builds the browser's proxy-related settings; need_map_socks_to_https and
        /// disable_flash_player are always set, pac_url only when a location is known, and the
        /// remaining keys only when enable is true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static JObject GetGatewayConfigForBrowser(IBrowserDataProvider dataProvider, bool enable)
        {    
            string languageEnum = LocalLanguageHelper.GetInstance().GetCurrentLocalLanguage();
            JObject configForBrowser = new JObject();
            configForBrowser["need_map_socks_to_https"] = true;
            configForBrowser["disable_flash_player"] = true;
            if (!string.IsNullOrEmpty(GetInstance().country) && GetInstance().country != "赵信")
            {
                configForBrowser["pac_url"] = Base64.Base64Encode(PacGatewayMode.GetInstance().pacUrl);
            }
            if (!enable) 
            {
                return configForBrowser;
            }

            // A null path, from a failure inside WorkbenchNetPath, leaves gateway_net_path out.
            if (WorkbenchNetPath != null)
            {
                configForBrowser["gateway_net_path"] = WorkbenchNetPath;
            }
            configForBrowser["use_phantom_spyders_ifrit_wukong"] = ProductDefine.USE_PHANTOM_SPYDERS_IFRIT_WUKONG;
            configForBrowser["bundle_one"] = ProductDefine.FLAG_PHANTOM_SPYDERS_IFRIT_WUKONG;
            configForBrowser["bundle_two"] = ProductDefine.FLAG_PHANTOM_SPYDERS_IFRIT_WUKONG_0;
            configForBrowser["is_smart"] = ProductDefine.IS_SMART_FREQUENT;

            configForBrowser["gateway_location"] = "";
            var tabItem = new WebTabItem();
            tabItem.uri = "";
            tabItem.title = LocalLanguageHelper.GetInstance().CreateTextItem(TextEnum.ADD_RECORD_LINE).langeageValues[languageEnum];
            tabItem.connection = "";
            tabItem.browserName = "com.java.browserenv";
            tabItem.seniorVersion = "0.0.1";

            JObject autoItem = new JObject();
            autoItem["uri"] = UrlTagUtil.PROXY_GATEWAY_AUTO;
            autoItem["title"] = LocalLanguageHelper.GetInstance().CreateTextItem(TextEnum.AUTO_FOLLOW_SYSTEM).langeageValues[languageEnum];
            configForBrowser["go_url_read_only"] = true;
            configForBrowser["close_agent_setting"] = true;
            configForBrowser["disable_update"] = true;

            return configForBrowser;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Start()
        {
            // Returns immediately while a process is recorded.
            if(mProcess!= null)
            {
                return;
            }

            // The core serves its inbound on a free local port and its pipe under a name made of
            // that port (its argument); once it runs, the client connects and configures it.
            pacPort = GetFreePort();
            pacUrl = "127.0.0.1:" + pacPort;
            // Besides removing stale pipe entries this sets pipeClientName, so it must run before
            // the name is used as the process argument below.
            ClearPipeClients();
            startAction = () =>
            {
                ConnectPipe();
                // && skips SendStartAccelerationMode when StartCore fails, and enable_proxy stays
                // false in that case.
                enable_proxy = SendStartCore(namePipe) && SendStartAccelerationMode(namePipe);
            };

            LogUtil.Instance.Info(TAG, $"StartPipe1");
            ProcessStartInfo processStartInfo = new ProcessStartInfo();
            LogUtil.Instance.Info(TAG, $"StartPipe2");
            processStartInfo.FileName = process_path;
            processStartInfo.Arguments = pipeClientName;
            LogUtil.Instance.Info(TAG, $"StartPipe3{process_path}");
            //不使用cmd.exe来执行二进制程序，捕获线程Start()返回
            processStartInfo.UseShellExecute = false;
            processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            processStartInfo.CreateNoWindow = true;
            processStartInfo.WorkingDirectory = System.AppDomain.CurrentDomain.BaseDirectory;
            LogUtil.Instance.Info(TAG, $"StartPipe{Environment.StackTrace}");
            // mProcess is set right after launch, so a second Start returns early even before the
            // pipe is configured.
            mProcess = Process.Start(processStartInfo);
            // Binding to the job and configuring over the pipe happen on a new thread, so Start
            // returns without waiting for the core to answer.
            Thread thread = new Thread(() => 
            {
                ProcessUtil.BindProcessToJob(mProcess);
                if (startAction != null)
                    startAction();
            });
            thread.Start();
        }

        /// <summary>
        /// Folder under the workbench net path: with IS_ZM it is named after product_code,
        /// otherwise "&lt;product_code&gt;_v&lt;current version&gt;"; any exception is logged and
        /// gives null.
        /// </summary>
        public static string WorkbenchNetPath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                try
                {
                    if (ProductDefine.IS_ZM)
                    {
                        return Path.Combine(Folder.GetWorkbenchNetPath(), ProductDefine.product_code);
                    }

                    return Path.Combine(Folder.GetWorkbenchNetPath(), $"{ProductDefine.product_code}_v{UpdateUtil.AppCurrentVersion().ToString()}");
                } catch(Exception ex)
                {
                    LogUtil.Instance.Error(TAG, $"获取gateway_net_path出错 ", ex);
                }
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string LocalGatewayLogFileName()
        {
            return Path.Combine(TempDataManager.SuperBrowserWorkbenchFolder(ProductDefine.product_code), "core_log.txt");
        }

        /// <summary>
        /// Builds pipeClientName for the current port, then tries to unmap and delete every pipe
        /// entry whose name contains "GatewayPipeClient"; failures for single entries or for the
        /// listing are ignored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ClearPipeClients()
        {
            try
            {
                string client_name = "GatewayPipeClient";
                pipeClientName = client_name + pacPort;
                // Listing \\.\pipe\ returns the names of the machine's named pipes, which are then
                // matched by substring.
                string[] file = Directory.GetFiles(@"\\.\pipe\");
                for (int i = 0; i < file.Length; i++)
                {
                    System.Console.WriteLine("file1: " + file[i]);
                    if (file[i].Contains(client_name))
                    {
                        try
                        {
                            Win32.UnmapFile(file[i]);
                            File.Delete(file[i]);
                        }
                        catch (Exception e)
                        {
                            Win32.UnmapFile(file[i]);
                        }
                    }
                }
            }
            catch (Exception e)
            { }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPipeResult(string ret)
        {
        }

        /// <summary>
        /// Creates the client and connects to the name the core was started with; it runs on the
        /// start thread right after launch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConnectPipe()
        {
            namePipe = PipeFactory.CreateNamedPipeClient();
            namePipe.Connect(pipeClientName);
        }

        /// <summary>
        /// Drops the start action and the pipe reference without closing the pipe.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetPipe()
        {
            startAction = null;
            namePipe = null;
        }

        /// <summary>
        /// Draws up to 10,000 random ports from UrlUtil.GetRandomNum(1000, 65535) and returns the
        /// first that is not among the TCP listeners seen once at the start; 0 if every draw was
        /// taken.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int GetFreePort()
        {
            int[] ports = IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Select(p => p.Port).ToArray();
            for (int i = 0; i < 10000; i++)
            {
                int random = UrlUtil.GetRandomNum(1000, 65535);
                if(!ports.Contains(random))
                {
                    return random;
                }
            }

            return 0;
        }

        /// <summary>
        /// Envelope for every pipe request, serialised by JsonUtil.ToJson; Action names the
        /// command, Module is "RsaTunnel" for all requests built here, and Data carries the
        /// payload.
        /// </summary>
        private class Request
        {
            public object Action;

            public object Module;

            public object Data;

            public object RequestId;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public Request()
            {
            }
        }

        /// <summary>
        /// Payload of the StartCore request; the inbound list, ports, log and geo paths are filled
        /// in by SendStartCore and SetGeoLiabrayPath.
        /// </summary>
        private class StartCore
        {
            public List<InboundOptions> Inbounds;

            public object log_level;

            public object log_path;

            public int server_port;

            public object quicken_list;

            public object inbound_process_path;

            public object geo_ip_path;

            public object geo_site_path;

            public bool workbench_proxy_enable;

            public int urltest_interval;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public StartCore()
            {
            }

            /// <summary>
            /// One listener the core opens: its type, host and port.
            /// </summary>
            public class InboundOptions
            {
                public object type;

                public object host;

                public int port;

                [MethodImpl(MethodImplOptions.NoInlining)]
                public InboundOptions()
                {
                }
            }
        }

        /// <summary>
        /// Payload of StartAccelerationMode; SendStartAccelerationMode fills the proxy lists,
        /// location, rotation interval, risk domains and welvozo list.
        /// </summary>
        private class StartAccelerationMode
        {
            public object quicken_proxy_infos;

            public object quicken_list;

            public object client_location;

            public object proxy_infos;

            public object blacklist;

            public object welvozo_domain_list;

            public object ip_rotation_interval;

            public object related_risks_domains;

            public object not_accelerate_list;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public StartAccelerationMode()
            {
            }
        }

        /// <summary>
        /// Payload of TestSpeed; time is the test count from ProductDefine.
        /// </summary>
        private class TestSpeedMode
        {
            public int time;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public TestSpeedMode()
            {
            }
        }

        /// <summary>
        /// Reply read from the pipe; Status 200 is success for SendToGateway, and StatusMsg is
        /// printed otherwise.
        /// </summary>
        private class Respone
        {
            public object Action;

            public object Module;

            public object Data;

            public object RequestId;

            public int Status;

            public object StatusMsg;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public Respone()
            {
            }
        }

        /// <summary>
        /// Per-host counter shared by the route maps: Count counts address hits, IsSend marks that
        /// the current cycle's event was sent, and IsSmart and IsIpRotation go into the event.
        /// </summary>
        private class RunSpeed
        {
            /// <summary>
            /// The host or derived name this entry was created for; OnWebIPCPageStarted uses its
            /// text as the key that FindUrl looks up.
            /// </summary>
            public object Host;

            public int Count;

            public bool IsSend;

            public bool IsSendRemove;

            public bool IsSmart = false;

            public bool IsIpRotation = false;

            /// <summary>
            /// URL of the latest page load that matched this entry in addressHosts.
            /// </summary>
            private string currentUrl;

            public string CurrentUrl
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return currentUrl;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    currentUrl = value;
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public RunSpeed()
            {
            }
        }
    }
}
