/*
 * Runs a two-hop proxy channel in which a local ServerModel listener, addressed by
 * GetAssignCountryIpAddress on port 40010, forwards through an upstream proxy that ProxyAllot
 * supplies. The first Start call builds that chain and retries with freshly allotted upstreams.
 * Later Start calls keep the same listener address and only swap in a new target and credentials
 * on a fresh ServerModel. Two static maps are shared by every instance: line types keyed by
 * browser id, and speed results keyed by IP. Stop copies the start fields into locals, hands them
 * to DoStoreShutDown, then closes the accept socket of each ServerModel collected in
 * mAuthServerList.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Web;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace SuperBrowserShared.Model.NetChannel.Channel
{
    /// <summary>
    /// 网络通道中继通道 上级代理+下级代理构成
    /// </summary>
    public class NetworkRelayChanenl : NetChannelBase
    {
        /// <summary>
        /// Prefix passed as the tag to every LogUtil call in this class.
        /// </summary>
        public static readonly string TAG = "前后代理链：";

        /// <summary>
        /// A group line (GroupChannel): where it is reached for http and https, its local port and ssh info.
        /// </summary>
        public UriInfo HttpUri { get; set; }
        public UriInfo HttpUriHighPriority { get; set; }
        public UriInfo HttpsUri { get; set; }
        public UriInfo HttpsUriHighPriority { get; set; }
        public string Port { get; set; }
        public UriInfo SshInfo { get; set; }

        private readonly string mProxyIpContry;
        private readonly string mRegion;


        private String mTargetIp;

        /// <summary>
        /// {IpStr,Tuple(连接，上传，下载)}
        /// </summary>
        private static ConcurrentDictionary<string, Tuple<double, double, double, string>> concurrentDictionary = new ConcurrentDictionary<string, Tuple<double, double, double, string>>();
        /// <summary>
        /// Reads the cached probe result for an IP. An IP that was never measured gets a
        /// placeholder entry of (-1, 0, 0, "") inserted, so callers see connect = -1 rather than a
        /// missing value; the method returns true on every path.
        /// </summary>
        public static bool GetSpeed(string ip,out double connect,out double uploadSpeed,out double downloadSpeed,out string outIp)
        {
            var tuple = concurrentDictionary.GetOrAdd(ip,a=>new Tuple<double, double, double, string>(-1,0,0,""));
            connect = tuple.Item1;
            uploadSpeed = tuple.Item2;
            downloadSpeed = tuple.Item3;
            outIp = tuple.Item4;
            return true;
        }

        /// <summary>
        /// Stays -1 until the first Start picks a random index in [0, mIpResources.Count); it is
        /// then passed as a string id to each ServerModel.Start.
        /// </summary>
        private int startProxyId = -1;

        /// <summary>
        /// Guards the whole body of Start, so two concurrent Start calls cannot both see TargetIp
        /// == null and both build the chain.
        /// </summary>
        private readonly object mStartLock = new object();


        /// <summary>
        /// Local listener address chosen on the first Start; restarts reuse it, and DoStoreShutDown
        /// releases it through TerminateProxyAllot.
        /// </summary>
        private String startIp;


        private String startPort;


        /// <summary>
        /// Upstream proxy host and port, first from GetOutcomeProxy and then replaced by
        /// mRemoteProxyModel on each failed start attempt.
        /// </summary>
        private String startUpProxyIp;


        private String startUpProxyPort;




        /// <summary>
        /// Raw "isselfvps" value from the user-name query string; only the exact string "true"
        /// marks the line as type 1 in Start.
        /// </summary>
        private string mIsSelfVps;


        /// <summary>
        /// ssh连接
        /// </summary>
        private SshClient sshClient;

        /// <summary>
        /// The forwarded port and SSH client are torn down in DoStoreShutDown whenever they are
        /// non-null.
        /// </summary>
        private ForwardedPortLocal forwarded;

        private string forwardIp;

        private int forwardPort;

        private string mIp;

        private int mPort;

        private string sshIp;

        private int sshPort;

        private string sshUsername;

        private string sshPassword;

        /// <summary>
        /// Result of BuildStartUpProxyUrl, refreshed at the end of every Start and returned as-is
        /// by GetStartUpProxyUrl.
        /// </summary>
        private List<UriInfo> startUpProxyUrl;

        /// <summary>
        /// 给浏览器判断该线路是否为：0-动态隧道线路，1-静态VPS线路
        /// </summary>
        private static ConcurrentDictionary<string, int> mLineTypeMap = new ConcurrentDictionary<string, int>();

        /// <summary>
        /// 给浏览器判断该线路是否能进行HTTPS代理
        /// </summary>
        /// <param name="browserId"></param>
        /// <returns></returns>
        public static int GetLineType(string browserId)
        {
            // A browser id with no entry reports 0, the same value as a dynamic tunnel line.
            if (mLineTypeMap.TryGetValue(browserId, out int value))
            {
                return value;
            }
            return 0;
        }
        private static void SetLineType(object browserId, int lineType)
        {
            // Keys are stored as browserId.ToString(), so callers of GetLineType must pass the
            // same string form; an existing value is overwritten.
            mLineTypeMap.AddOrUpdate(browserId.ToString(), lineType, (key, old) => lineType);
        }

        private static void RemoveLineType(object browserId)
        {
            mLineTypeMap.TryRemove(browserId.ToString(), out _);
        }

        /// <summary>
        ///开启中继通道
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="baseProxyType">字符串：代表基础库的类型1-平台API优先2-客户自提供API优先3-平台API使用4-客户自提供API使用</param>
        /// <param name="startSshServer">字符串：代表该线路使用了Ssh隧道功能</param>
        /// <returns></returns>
        public override NetModel Start(string scheme, string ip, int port, string userName, string password, string baseProxyType = null, bool startSshServer = false)
        {
            // Locking on a dedicated object serialises concurrent starts for this channel, even
            // though the else branch below replaces ServerModel.
            lock (mStartLock)
            {
                // Re-read on every Start; int.Parse throws if the configured value is not an
                // integer, and "10240" is the default passed in.
                LocalReceiveBufferSize = int.Parse(BaseModelConstants.GetValue(BaseModelConstants.RECEIVE_BUFFER_SIZE, "10240"));

                // TargetIp is the discriminator: null means the chain has never been built, so the
                // upstream is allotted and the listener started; otherwise only the target
                // changes.
                if (TargetIp == null)//说明是第一次初始化代理
                {
                    Scheme = scheme;
                    TargetIp = ip;
                    TargetPort = port;
                    UserName = userName;
                    Password = password;
                    TargetUserName = null;
                    TargetPassword = null;

                    //链式代理第二次开始socket的协议类型
                    SocketType = ProxyType.HTTPS;
                    if (Socks5.Equals(Scheme))
                    {
                        SocketType = ProxyType.Socks5;
                    }

                    // With the default setting of 10240 this gives 1024 × 10240 = 10,485,760
                    // bytes.
                    ReceiveBufferSize = 1024 * LocalReceiveBufferSize;

                    // Random.Next(0, 0) returns 0, so an empty resource list still yields id 0.
                    startProxyId = new Random().Next(0, ProxyServerResourceCollection.mIpResources.Count);
                    //判断地区 设置默认地区
                    mIsSelfVps = HttpUtility.ParseQueryString(UserName)["isselfvps"];

                    startIp = GetAssignCountryIpAddress(userName);
                    startPort = "40010";

                    if (baseProxyType == null)
                    {
                        // This reassigns the parameter itself, so after a first-time start the
                        // later baseProxyType == null test is false; only a restart called with
                        // null reaches SetLineType(mBrowserId, 1) there.
                        baseProxyType = "1";
                    }
                    // Only the first comma-separated item is examined; "1" maps to 1, "2" maps to
                    // 2, and anything else, including "3" or "4", maps to 4.
                    var baseProxyArray = baseProxyType.Split(',');

                    var apiPriority = baseProxyArray[0];
                    int proxyUseModel;

                    switch (apiPriority)
                    {
                        case "1":
                            proxyUseModel = 1;
                            break;
                        case "2":
                            proxyUseModel = 2;
                            break;
                        default:
                            proxyUseModel = 4;
                            break;
                    }
                    // Without an upstream proxy the chain cannot be built, so Start gives up and
                    // returns null; the error is logged only for non-Socks5 schemes.
                    var proxyModel = ProxyAllot.Instance.GetOutcomeProxy(userName, out _, LineId, proxyUseModel, 2, false);
                    if (proxyModel != null)
                    {
                        startUpProxyIp = proxyModel.IP;
                        startUpProxyPort = proxyModel.Port;
                    }
                    else
                    {
                        if (!Socks5.Equals(Scheme))
                        {
                            LogUtil.E(TAG, lineId + "：已进行http/https代理：" + scheme + "://" + ip + ":" + port);
                        }
                        return null;
                    }

                    LogUtil.D(TAG, lineId + "：开始启动代理IP：" + startIp + ":" + startPort + "；上游代理IP：" + startUpProxyIp + ":" + startUpProxyPort + ";天生高匿：" + IsTSGN);

                    //先启动一个链式代理 指向用户设置的代理ip端口
                    while (!ServerModel.Start(startProxyId + "", startIp, startPort, ProxyType.HTTPS, false, startUpProxyIp, startUpProxyPort, null, null, IsTSGN, string.Equals("true", mIsSelfVps)))
                    {
                        //重新allocate一个代理
                        RemoteProxyAllot(null);

                        // RemoteProxyAllot is expected to leave mRemoteProxyModel null when no
                        // further upstream is available, which ends the attempt.
                        if (mRemoteProxyModel == null)//如果需要切换到本地代理，也需要停掉链式代理
                        {
                            return null;
                        }
                        startUpProxyIp = mRemoteProxyModel.IP;
                        startUpProxyPort = mRemoteProxyModel.Port;

                        LogUtil.E(TAG, lineId + "：通道绘制失败：" + "startIp=" + startIp + "；startPort=" + startPort + ";startUpProxyIp=" + startUpProxyIp + ";startUpProxyPort=" + startUpProxyPort);
                        //尝试次数超过最大次数 停止尝试并且放弃设置代理
                        if (ProxyMaxTryCount <= 0)
                        {
                            return null;
                        }
                        ProxyMaxTryCount--;
                    }

                    // Recorded so that Stop can close this server's accept socket.
                    mAuthServerList.Add(ServerModel);

                    LogUtil.D(TAG, lineId + "：完成启动代理IP：" + startIp + ":" + startPort + "；上游代理IP：" + startUpProxyIp + ":" + startUpProxyPort + ";天生高匿：" + IsTSGN);
                }
                else
                {
                    // A new ServerModel is created per restart and also recorded, so Stop closes
                    // the accept sockets of every server started on this channel.
                    ServerModel = new ServerModel();//每一次都要重置服务
                    mAuthServerList.Add(ServerModel);

                    TargetIp = ip;
                    TargetPort = port;
                    if (!string.IsNullOrEmpty(userName))
                    {
                        // When the separator is present the second part is used, so "a<sep>b"
                        // gives "b"; without it the whole string is kept, and parts after the
                        // second are ignored.
                        var userInfo = userName.Split(new[] { TargetUserSplitCharacter }, StringSplitOptions.None);

                        TargetUserName = userInfo[0];
                        if (userInfo.Count() > 1)
                        {
                            TargetUserName = userInfo[1];
                        }
                    }
                    if (!string.IsNullOrEmpty(password))
                    {
                        var passwordInfo = password.Split(new[] { TargetPasswordSplitCharacter }, StringSplitOptions.None);

                        TargetPassword = passwordInfo[0];
                        if (passwordInfo.Count() > 1)
                        {
                            TargetPassword = passwordInfo[1];
                        }
                    }

                    // The restarted server gets no upstream arguments and uses the SocketType
                    // fixed on the first start, so Socks5 or HTTPS is decided once per channel.
                    if (!ServerModel.Start(startProxyId + "", startIp, startPort, SocketType, false))
                    {
                        LogUtil.E(TAG, lineId + "：通道绘制失败：" + "startIp=" + startIp + "；startPort=" + startPort + ";startUpProxyIp=" + startUpProxyIp + ";startUpProxyPort=" + startUpProxyPort);
                    }
                }
                startUpProxyUrl = BuildStartUpProxyUrl();
            }

            if (baseProxyType == null)
            {
                SetLineType(mBrowserId, 1);
            }
            else
            {
                // A browser already marked 0 never reaches SetLineType below, so its type stays 0.
                // A Socks5 scheme returns at once; otherwise, with an 80 percent chance (Next(0,
                // 100) < 80), a refresh-IP message is sent to every WebSocket connection.
                if (mLineTypeMap.TryGetValue(mBrowserId.ToString(), out var value))
                {
                    if (value == 0)
                    {
                        if (Socks5.Equals(Scheme))
                        {
                            LogUtil.E(TAG, "浏览器BID：" + mBrowserId + "，虽然分配到IP有效线路：" + lineId + "，但是当前为socks代理类型不予使用");
                            return null;
                        }

                        LogUtil.D(TAG, "已有浏览器BID：" + mBrowserId + "，原来分配的IP：" + value + "，当前重新分配IP：" + 1 + "，线路：" + lineId);
                        if (new Random().Next(0, 100) < 80)
                        {
                            LogUtil.D(TAG, "唤浏览器BID：" + mBrowserId + "更换IP线路");
                            foreach (var webSocketConnection in Tunnels.WebSocketConnection.Values)
                            {
                                webSocketConnection.Send(JsonKit.MergeString(new JsonReplace(ProvinceCity.RefreshIp.Item2), new[]
                                {
                                    new JsonReplace("BID", mBrowserId),
                                    new JsonReplace("FROM", "IP-Java"),
                                    new JsonReplace("ip", mBrowserId),
                                    new JsonReplace("targetIP",TargetIp),
                                    new JsonReplace("msg", ProvinceCity.RefreshIp.Item4),
                                    new JsonReplace("result",ProvinceCity.RefreshIp.Item3),
                                    new JsonReplace("Country",ProvinceCity.RefreshIp.Item1),
                                }));
                            }
                        }
                        return null;
                    }
                }

                // Line type is 1 only when isselfvps was exactly "true", and 0 otherwise,
                // including when the key was absent.
                if ("true".Equals(mIsSelfVps))
                {
                    SetLineType(mBrowserId, 1);
                }
                else
                {
                    SetLineType(mBrowserId, 0);
                }
            }

            // Start returns null on every path; its effects are the running ServerModel, the
            // line-type map and startUpProxyUrl.
            return null;
        }

        /// <summary>
        /// Builds a string of size 'A' characters; the upload probe appends ";", giving a 1025-byte
        /// UTF-8 payload per send.
        /// </summary>
        private static string BuildString(int size)
        {
            var sb = new StringBuilder(size);
            for (var i = 0; i < size; i++)
            {
                sb.Append('A');
            }
            return sb.ToString();
        }

        /// <summary>
        /// Overwrites any earlier result for the IP; the float arguments are widened to double in
        /// the stored tuple.
        /// </summary>
        private static void SaveSpeed(object ip, float inSpend, float uploadSpeed, float downloadSpeed, string outIp)
        {
            var tuple = new Tuple<double, double, double, string>(inSpend, uploadSpeed, downloadSpeed, outIp);
            concurrentDictionary.AddOrUpdate(ip.ToString(), tuple, (k, v) => tuple);
        }

        /// <summary>
        /// Probes an HTTP endpoint on port 80 in three stages: connect latency, an upload/download
        /// round trip, and an outward-IP lookup. A failing stage stores whatever was measured up to
        /// that point and returns. The outer catch discards any other exception without storing a
        /// result.
        /// </summary>
        private static void SipSpeed(object ip, int dataLen = 10)
        {
            try
            {
                var localip = new DnsEndPoint(ip.ToString(), 80);
                long time;
                Socket socket;
                using (socket = new Socket(AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, ProtocolType.Tcp))
                {
                    // Each socket waits up to 3000 ms, and the polling loops below compare elapsed
                    // ticks against this same value.
                    socket.ReceiveTimeout = socket.SendTimeout = 3000;
                    var data = Encoding.Default.GetBytes("GET / HTTP/1.1\r\nHost:127.1.1.1\r\n\r\n\r\n");
                    time = Environment.TickCount;
                    socket.Connect(localip);
                    socket.Send(data);
                    var buffer = new byte[1024];
                    while (true)
                    {
                        if (socket.Available > 0)
                        {
                            var bufferReceived = socket.Receive(buffer);

                            if (bufferReceived <= 0)
                            {
                                SaveSpeed(ip, -1, 0, 0, null);
                                return;
                            }
                            // A response containing a space byte counts as the server having
                            // answered, which ends the latency wait.
                            if (buffer.Contains((byte)' '))
                            {
                                break;
                            }
                        }
                        if (Math.Abs(Environment.TickCount - time) > socket.ReceiveTimeout)
                        {
                            socket.Send(new byte[] { (byte)' ' });
                            SaveSpeed(ip, -1, 0, 0, null);
                            return;
                        }
                        Thread.Sleep(10);
                    }
                }
                time = Environment.TickCount - time;
                // Milliseconds are turned into seconds with three decimals, for example 1234 ms
                // gives 1.234.
                var inSpend = (float)Math.Round(time / 1000.0, 3);
                double bufferLen = 0;
                double uploadCount;
                // Up to four attempts are made; the first attempt with a positive elapsed time
                // ends the loop, and exceptions simply move on to the next attempt.
                for (var i = 0; i < 4; i++)
                {
                    uploadCount = dataLen;
                    try
                    {
                        using (socket = new Socket(AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, ProtocolType.Tcp))
                        {
                            socket.ReceiveTimeout = socket.SendTimeout = 3000;
                            var buffer = Encoding.UTF8.GetBytes(BuildString(1024) + ";");

                            //发送包
                            time = Environment.TickCount;
                            socket.Connect(localip);

                            // Sends dataLen copies of the payload, for example 10 × 1025 bytes,
                            // then counts received bytes until a read ends in ';'.
                            while (uploadCount > 0)
                            {
                                socket.Send(buffer);

                                uploadCount--;
                            }
                            var bufferRecevied = new byte[1024];
                            bufferLen = 0;
                            while (true)
                            {
                                if (socket.Available > 0)
                                {
                                    var bufferReceived = socket.Receive(bufferRecevied);
                                    if (bufferReceived <= 0)
                                    {
                                        SaveSpeed(ip, inSpend, 0, 0, null);
                                        return;
                                    }
                                    bufferLen += bufferReceived;
                                    if ((byte)';' == bufferRecevied[bufferReceived - 1])
                                    {
                                        break;
                                    }
                                }
                                if ((Environment.TickCount - time) > socket.ReceiveTimeout)
                                {
                                    socket.Send(new byte[] { 0 });
                                    SaveSpeed(ip, inSpend, 0, 0, null);
                                    return;
                                }
                                Thread.Sleep(10);
                            }
                        }
                        time = Environment.TickCount - time;

                        if (time > 0)
                        {
                            break;
                        }
                    }
                    catch
                    {
                        //大丈夫
                    }
                }
                // Uploaded bytes are taken as dataLen × 1024 + 1. For dataLen 10 and 500 ms this
                // gives 10241 / 500 × 1000 = 20482. Receiving 10250 bytes in the same time gives a
                // download value of about 10.01 / 500 × 1000 ≈ 20.02.
                double speedIn = dataLen * 1024 + 1;
                var speedOut = bufferLen / 1024.0;
                float uploadSpeed, downloadSpeed;
                if (time <= 0)
                {
                    uploadSpeed = 0;
                    downloadSpeed = 0;
                }
                else
                {
                    uploadSpeed = (float)Math.Round(speedIn / time * 1000, 2);
                    downloadSpeed = (float)Math.Round(speedOut / time * 1000, 2);
                }

                time = Environment.TickCount;
                string outIp = null;

                try
                {
                    using (socket = new Socket(AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, ProtocolType.Tcp))
                    {
                        socket.ReceiveTimeout = socket.SendTimeout = 3000;
                        // The reply from checkip.dyndns.com carries the outward address, which is
                        // parsed from the raw response below.
                        var buffer = Encoding.Default.GetBytes("GET /checkip.dyndns.com HTTP/1.1\r\nHost:checkip.dyndns.com\r\n\r\n");
                        socket.Connect(localip);
                        socket.Send(buffer);
                        bufferLen = 0;
                        var bufferRecevied = new byte[1024];
                        var received = new List<byte>();
                        while (true)
                        {
                            if (socket.Available > 0)
                            {
                                var bufferReceived = socket.Receive(bufferRecevied);
                                if (bufferReceived <= 0)
                                {
                                    SaveSpeed(ip, inSpend, uploadSpeed, downloadSpeed, outIp);
                                    return;
                                }
                                bufferLen += bufferReceived;
                                received.AddRange(bufferRecevied.Take(bufferReceived));
                                // A read shorter than the 1024-byte buffer is treated as the end
                                // of the response.
                                if (bufferReceived < bufferRecevied.Length)
                                {
                                    break;
                                }
                            }
                            if ((Environment.TickCount - time) > socket.ReceiveTimeout)
                            {
                                socket.Send(new byte[] { 0 });
                                SaveSpeed(ip, inSpend, uploadSpeed, downloadSpeed, outIp);
                                return;
                            }
                            Thread.Sleep(10);
                        }
                        if (bufferLen <= 0)
                        {
                            SaveSpeed(ip, inSpend, uploadSpeed, downloadSpeed, outIp);
                            return;
                        }
                        // If "<result>" is absent, outIp keeps the whole decoded response text
                        // rather than a bare address.
                        outIp = Encoding.Default.GetString(received.ToArray());
                        var sTagHost = "<result>";
                        var eTagHost = "</result>";
                        var indexHost = outIp.IndexOf(sTagHost, StringComparison.Ordinal);
                        if (indexHost >= 0)
                        {
                            outIp = outIp.Substring(indexHost + sTagHost.Length,
                                outIp.IndexOf(eTagHost, StringComparison.Ordinal) - indexHost - sTagHost.Length);
                        }
                    }
                }
                catch
                {
                    //大丈夫
                }
                SaveSpeed(ip, inSpend, uploadSpeed, downloadSpeed, outIp);
            }
            catch
            {
                //大丈夫
            }
        }

        /// <summary>
        /// Order matters here: the browser and line-cache bookkeeping are dropped first, then the
        /// start fields are snapshotted into locals before DoStoreShutDown tears the servers down.
        /// The line cache is only cleared when no StopResultCallBack is set.
        /// </summary>
        public override void Stop()
        {
            mBrowserIdCounter.TryRemove(mBrowserId, out _);
            if (StopResultCallBack == null)
            {
                lock (mLineCacheLock)
                {
                    mLineCache.Remove(lineId);
                }
            }

            mLocalProxyModel = null;
            mRemoteProxyModel = null;

            var startIps = startIp;
            var startPorts = startPort;
            var startUpProxyIps = startUpProxyIp;
            var startUpProxyPorts = startUpProxyPort;
            DoStoreShutDown(startIps, startPorts, startUpProxyIps, startUpProxyPorts);

            // Shutdown exceptions are swallowed so that Close(3) in finally still runs; Close(3)
            // waits up to 3 seconds for queued data to be sent.
            foreach (var authServer in mAuthServerList)
            {
                if (authServer.AcceptSocket != null)
                {
                    try
                    {
                        authServer.AcceptSocket.Shutdown(SocketShutdown.Both);
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        authServer.AcceptSocket.Close(3);
                        authServer.AcceptSocket = null;
                    }
                }
            }

            LogUtil.I("释放代理IP成功", startIps + ":" + startPort);
        }

        /// <summary>
        /// Inside this method startIp refers to the parameter, which Stop passes as a copy of the
        /// field. Setting LocalReceiveBufferSize to 0 and IsStop to true on each server precedes
        /// closing its client socket.
        /// </summary>
        private void DoStoreShutDown(string startIp, string startPort , string startUpProxyIp , string startUpProxyPort)
        {
                LocalReceiveBufferSize = 0;
                if (ServerModel != null)
                {
                    ServerModel.IsStop = true;
                    if (ServerModel.ClientSocket != null)
                    {
                        try
                        {
                            ServerModel.ClientSocket.Shutdown(SocketShutdown.Both);
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            ServerModel.ClientSocket.Close(3);
                            ServerModel.ClientSocket = null;
                        }
                    }
                }

                if (mLocalServerModel != null)
                {
                    mLocalServerModel.IsStop = true;
                    if (mLocalServerModel.ClientSocket != null)
                    {
                        try
                        {
                            mLocalServerModel.ClientSocket.Shutdown(SocketShutdown.Both);
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            mLocalServerModel.ClientSocket.Close(3);
                            mLocalServerModel.ClientSocket = null;
                        }
                    }
                }
                try
                {
                    // A failure to release the allotted address is only logged, so the forwarding
                    // and SSH teardown below still runs.
                    ProxyServerResourceCollection.TerminateProxyAllot(startIp);
                }
                catch (Exception et)
                {
                    LogUtil.E(et);
                }

                if (forwarded != null)
                {
                    forwarded.Stop();
                    forwarded.Dispose();
                }

                if (sshClient != null)
                {
                    sshClient.ErrorOccurred += delegate
                    {
                    };
                    sshClient.Disconnect();
                    sshClient.Dispose();
                }
        }

        /// <summary>
        /// Returns the list built by the latest Start; it stays null until a Start call gets as far
        /// as BuildStartUpProxyUrl.
        /// </summary>
        public override List<UriInfo> GetStartUpProxyUrl()
        {
            return startUpProxyUrl;
        }

        /// <summary>
        /// Restarting is a no-op for this channel; a new target is applied by calling Start again,
        /// which takes the restart branch once TargetIp is set.
        /// </summary>
        public override void ReStart()
        {

        }

        public override bool IsAlive()
        {
            //中继代理不需要重建，所以总是处于活动状态
            return true;
        }
    }
}
