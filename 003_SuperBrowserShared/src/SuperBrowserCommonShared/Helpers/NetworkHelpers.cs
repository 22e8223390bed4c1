/*
 * Finds the first public-facing address on the route to a host by raising the ICMP TTL hop by hop.
 * It does this either locally through Ping or remotely by running traceroute and ping over an SSH
 * session. It also hands out local port numbers and checks whether a TCP port is taken.
 * SendTracert is the single-TTL probe that TracertPublicIp and TracertTreePublicIp call for each
 * TTL, and both pass hops to CheckPublicIp. CheckPublicIp's verdict depends on whether the address
 * is private and on the shared MinPublicIpRoundtripTime threshold. GetUsablePortList builds on
 * GetUsablePort, carrying the next start port forward between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Net;
using System.Runtime.CompilerServices;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace SuperBrowserCommonShared.Helpers
{
    public class NetworkHelpers
    {
        static readonly string TAG = "NetworkHelpers";

        // The largest TTL an IP header holds, so no probe goes past it.
        const int MaxTtl = 255;

        /// <summary>
        /// Sends three echo requests to ip with the given TTL and a 600 ms timeout, counting
        /// replies whose status is Success (the target answered) or TtlExpired (a router on the way
        /// answered). It returns the address of the first counting reply and sets roundtripTime to
        /// the largest time among them; for example, replies of 12 ms, a timeout and 20 ms give the
        /// first reply's address and 20. With no counting reply, or on an exception, it returns
        /// null with roundtripTime at long.MaxValue.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IPAddress SendTracert(string ip, int ttl, out long roundtripTime)
        {
            Debuger.Log(TAG, "SendTracert");

            try
            {
                Ping ping = new Ping();
                // The 64 given here is replaced by the caller's TTL below; the second argument
                // sets the don't-fragment flag.
                PingOptions options = new PingOptions(64, true);
                Byte[] buffer = Encoding.ASCII.GetBytes("Hello");

                options.Ttl = ttl;

                int timeout = 600;//超时时间 
                // Starts at long.MinValue so the first counting reply's time always replaces it in
                // Math.Max.
                long maxTime = long.MinValue;
                PingReply pingReply = null;

                for (int i = 0; i < 3; i++)
                {
                    var reply = ping.Send(ip, timeout, buffer, options);

                    if (reply.Status == IPStatus.Success
                        || reply.Status == IPStatus.TtlExpired)
                    {
                        maxTime = Math.Max(maxTime, reply.RoundtripTime);

                        // Only the first counting reply's address is kept; the later replies only
                        // feed maxTime.
                        if (pingReply == null)
                            pingReply = reply;
                    }
                }

                if (pingReply != null)
                {
                    Log.v(10025, "[Debug]ICMP reply:" + pingReply.Address + " :" + pingReply.RoundtripTime + "ms.");
                    roundtripTime = maxTime;
                    return pingReply.Address;
                }
            }
            catch (Exception ex)
            {
                // The exception is reported with ip and ttl, and control falls through to the null
                // result.
                SystemLogHelpers.ReportNetworkException(ex, "FatalNetworkError", new { ip, ttl });

            }

            roundtripTime = long.MaxValue;
            return null;
        }

        /// <summary>
        /// Walks the TTL upward from startTtl until a reply comes from ip itself, and returns the
        /// first non-private hop that passes CheckPublicIp. The loop ends once ip answers with its
        /// own address, or after MaxTtl when it never does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string TracertPublicIp(string ip, int startTtl = 1)
        {
            Debuger.Log(TAG, "TracertPublicIp");
            int ttl = startTtl;
            IPAddress address = null;
            int index = 0;
            Dictionary<int, string> ipMap = new Dictionary<int, string>();
            //循环直到目的主机返回一个ICMP回送响应 
            do
            {
                long roundtripTime;

                // A null address (no reply at this TTL) does not end the loop; only the target's
                // own address or passing MaxTtl does. The loop condition parses ip with
                // IPAddress.Parse, so ip must be an address literal rather than a host name.
                address = SendTracert(ip, ttl, out roundtripTime);

                // Private hops are neither returned nor kept for the fallback.
                if (address != null
                    && !NetworkHelper.IsPrivateIp(address.ToString()))
                {
                    // 首次命中即返回
                    if (CheckPublicIp(address, roundtripTime))
                    {
                        return address.ToString();
                    }

                    ipMap[index++] = address.ToString();
                }

                ttl++;
            }
            while ((address == null || !address.Equals(IPAddress.Parse(ip))) && ttl <= MaxTtl);

            // With no hop passing the check, the last non-private hop seen is returned, or null if
            // there was none.
            if (ipMap.Count > 0)
                return ipMap.Last().Value;

            return null;
        }

        /// <summary>
        /// Formats the address as text and applies the string overload's rule.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckPublicIp(IPAddress ip, long roundtripTime)
        {
            return CheckPublicIp(ip.ToString(), roundtripTime);
        }


        /// <summary>
        /// True when ip is not private, or when it is private but answered faster than
        /// MinPublicIpRoundtripTime while that threshold is zero or more. With the threshold at 10,
        /// a private hop at 5 ms passes and one at 10 ms does not. The default roundtripTime of
        /// 1000 lets a private address pass only if the threshold is above 1000, and a negative
        /// threshold leaves the private check alone deciding.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckPublicIp(string ip, long roundtripTime = 1000l)
        {
            return !NetworkHelper.IsPrivateIp(ip)
                || (MinPublicIpRoundtripTime >= 0 && roundtripTime < MinPublicIpRoundtripTime);
        }

        /// <summary>
        /// Probes each TTL three times, filling slots 0–2 of ipMap and timeMap, and stops once
        /// InspectPublicIp picks an address. If no hop passes up to MaxTtl, null is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string TracertTreePublicIp(string ip, out string publicIp)
        {
            Debuger.Log(TAG, "TracertTreePublicIp");
            int ttl = 1;
            IPAddress address;
            int index = 0;
            Dictionary<int, string> ipMap = new Dictionary<int, string>();
            Dictionary<int, long> timeMap = new Dictionary<int, long>();
            // Written by InspectPublicIp, since the Action cannot return a value.
            string inspectedIp = null;
            publicIp = null;

            // Walks the recorded slots in key order and returns on the first address that passes
            // CheckPublicIp. Failing addresses are gathered in runs of three, and a run whose mean
            // round trip is under 60 ms yields its first address. The mean uses integer division:
            // times 40, 50 and 80 sum to 170, and 170 / 3 is 56, so that run's first address is
            // chosen; a run of 60, 60 and 61 gives 60 and is dropped.
            Action InspectPublicIp = () =>
            {
                List<string> cachedSegmentIps = new List<string>();

                // Slots left empty by a probe without a usable reply are skipped.
                foreach (var i in ipMap.Keys.OrderBy(k => k).ToList())
                {
                    var value = ipMap[i];

                    long roundtripTime = timeMap[i];

                    // 首次命中即返回
                    if (CheckPublicIp(value, roundtripTime))
                    {
                        inspectedIp = value;
                        return;
                    }

                    cachedSegmentIps.Add(value);

                    if (cachedSegmentIps.Count != 3)
                        continue;

                    // Each address's time is looked up through the first slot holding that
                    // address, so when two slots hold the same address both use that first slot's
                    // time.
                    if (cachedSegmentIps.Sum(segmentIp => timeMap[ipMap.First(item => item.Value == segmentIp).Key]) / 3 < 60)
                    {
                        inspectedIp = cachedSegmentIps.First();
                        return;
                    }

                    cachedSegmentIps.Clear();
                }

                // Null tells the caller that nothing qualified at this TTL.
                inspectedIp = null;
            };

            do
            {
                // index restarts at 0 for every TTL, so the three probes write slots 0, 1 and 2.
                index = 0;
                for (var i = 0; i < 3; i++)
                {
                    // The lambda writes to the slot captured here, fixed before index moves on.
                    var tmpIndex = index;

                    var task = Task.Factory.StartNew(() =>
                    {
                        long roundtripTime;

                        var tt = ttl;
                        var hop = SendTracert(ip, tt, out roundtripTime);
                        Log.v(10025, "[Debug]Iiieeeeeeeeeee" + hop);

                        if (hop != null
                            && !NetworkHelper.IsPrivateIp(hop.ToString()))
                        {
                            ipMap[tmpIndex] = hop.ToString();

                            timeMap[tmpIndex] = roundtripTime;
                        }
                    });

                    // Waiting before the next probe runs the three probes one after another, so
                    // the dictionaries are never written by two tasks at once and ttl is read
                    // before it changes.
                    task.Wait();

                    index++;
                }

                if (ipMap.Count != 0)
                {
                    InspectPublicIp();

                    // On success, the value returned below is the same string as publicIp.
                    publicIp = inspectedIp;

                    if (!string.IsNullOrEmpty(publicIp))
                        return ipMap.FirstOrDefault(mm => mm.Value == inspectedIp).Value;
                }

                ttl++;
            }
            while (ttl <= MaxTtl);

            return null;
        }


        /// <summary>
        /// Connects to ip over SSH, runs traceroute there toward NetworkHelper.LocalHostIp, and
        /// returns the first non-private hop that passes CheckPublicIp, using a round trip measured
        /// by one ping from that remote host. It returns null when no hop passes or on any error;
        /// the error is reported without the password.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string SSHTracertPublicIp(string ip, int port, string username, string password)
        {

            Debuger.Log(TAG, "SSHTracertPublicIp");

            var kbmethod = new KeyboardInteractiveAuthenticationMethod(username);
            // Keyboard-interactive login answers every prompt whose text contains "Password:", in
            // any letter case, with the same password; other prompts are left unanswered.
            kbmethod.AuthenticationPrompt += delegate (object sender, AuthenticationPromptEventArgs e) {
                foreach (AuthenticationPrompt prompt in e.Prompts)
                {
                    if (prompt.Request.IndexOf("Password:", StringComparison.InvariantCultureIgnoreCase) != -1)
                    {
                        prompt.Response = password;
                    }
                }
            };

            // Both password and keyboard-interactive methods are offered to the server.
            var connectionInfo = new ConnectionInfo(ip, port, username, new PasswordAuthenticationMethod(username, password), kbmethod);

            SshClient client = null;

            try
            {
                client = new SshClient(connectionInfo);

                client.Connect();

                // The awk chain takes the second field of each traceroute line and keeps the text
                // between its parentheses, leaving one bare address per line.
                var command = client.RunCommand($"traceroute {NetworkHelper.LocalHostIp}"
                    + "|awk '{print $2}'"
                    + "|awk -F'(' '{print $2}'"
                    + "|awk -F')' '{print $1}'");

                // Removes lines that are only "*" and collapses doubled newlines; any empty
                // entries that remain are skipped in the loop below.
                var hopLines = command.Result.Replace("*\n", "")
                    .Replace("\n\n", "\n")
                    .Split('\n');

                long roundtripTime = long.MaxValue;
                // Matches the number between " time=" and " ms" without including either.
                var timeRegex = @"(?<= time=)[\.\d]+(?= ms)";
                for (int i = 0; i < hopLines.Count(); i++)
                {
                    var hop = hopLines[i];

                    if (string.IsNullOrEmpty(hop)
                        || NetworkHelper.IsPrivateIp(hop.ToString()))
                        continue;

                    IPAddress hopAddress;
                    if (!IPAddress.TryParse(hop, out hopAddress))
                        continue;

                    // Each hop is pinged once from the remote host; the cast below truncates, so
                    // 12.7 ms becomes 12.
                    var pingReply = client.RunCommand($"ping -c1 {hopAddress}");

                    string pingRegex = Regex.Match(pingReply.Result, timeRegex).ToString();

                    // The reply's round trip is in milliseconds ("time=0.045 ms"); a hop that did
                    // not answer leaves roundtripTime as it was.
                    if (!string.IsNullOrEmpty(pingRegex))
                        roundtripTime = (long)double.Parse(pingRegex, System.Globalization.CultureInfo.InvariantCulture);

                    if (CheckPublicIp(hop, roundtripTime))
                        return hop;
                }
            }
            catch (Exception ex)
            {
                SystemLogHelpers.ReportNetworkException(ex, "FatalNetworkError", new { ip, port, username });
            }
            finally
            {
                // Disposing disconnects the session.
                client?.Dispose();
            }

            return null;


        }

        static readonly object sLockUsablePort = new object();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetUsablePort(string key = "", int startPort = 20000
            , Func<int> portCreater = null
            , Func<int, bool> portInspector = null)
        {
            if (string.IsNullOrEmpty(key))
            {
                // Without a key, a supplied portCreater decides the port; otherwise startPort
                // itself is returned, since the post-increment yields the old value, so
                // GetUsablePort() gives 20000.
                return (portCreater ?? (() => startPort++))();
            }

            // A keyed call passes only key and startPort to PortHelper.
            return PortHelper.GetUsablePort(key, startPort);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<int> GetUsablePortList(string key = "", int startPort = 20000
            , Func<int> portCreater = null
            , Func<int, bool> portInspector = null, int maxPort = 1)
        {
            var portList = new List<int>();
            // Each call after the first starts one above the previous port, and keys are suffixed
            // with the loop index ("k0", "k1", …) so each slot keys separately; without a key each
            // port comes from portCreater, or else from startPort.
            for (int i = 0; i < maxPort; i++)
            {
                // With no key, no creator and maxPort 3 from 20000, the list is 20000, 20001,
                // 20002; a portCreater's values are used as given, while startPort still moves
                // past each one.
                var port = GetUsablePort(string.IsNullOrEmpty(key) ? key : key + i, startPort
                    , portCreater
                    , portInspector);

                portList.Add(port);

                startPort = port + 1;
            }

            return portList;
        }

        /// <summary>
        /// True when any active TCP connection has targetPort as its local port or any TCP listener
        /// is bound to it; UDP ports are not examined, and the answer can change as soon as it is
        /// returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckPortUse(int targetPort)
        {
            var properties = IPGlobalProperties.GetIPGlobalProperties();

            TcpConnectionInformation[] tcpInformationCollection,
                tcpActive;
            IPEndPoint[] tcpListen;

            tcpInformationCollection = properties.GetActiveTcpConnections();

            foreach (TcpConnectionInformation information in tcpInformationCollection)
            {
                if (information.LocalEndPoint.Port == targetPort)
                    return true;
            }

            tcpListen = properties.GetActiveTcpListeners();

            foreach (var listen in tcpListen)
            {
                if (listen.Port == targetPort)
                    return true;
            }

            tcpActive = properties.GetActiveTcpConnections();

            foreach (TcpConnectionInformation information in tcpActive)
            {
                if (information.LocalEndPoint.Port == targetPort)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Threshold in milliseconds for CheckPublicIp; being public and static, a change applies
        /// to every later check, and a negative value turns the timing rule off.
        /// </summary>
        public static int MinPublicIpRoundtripTime = 10;
    }
}
