/*
 * A proxy network channel built on NetChannelBase, which defines the Start, Stop, IsAlive and
 * ReStart members it overrides. In the code shown, these members do no work: Start returns the
 * default NetModel, IsAlive reports true, Stop and ReStart return at once, and LocalGatewayPath
 * yields null.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Windows;
using SuperBrowserShared.Native;
using SuperBrowserShared.Util;

namespace SuperBrowserShared.Model.NetChannel.Channel
{
    public class LocalGatewayChannel : NetChannelBase
    {
        private static readonly byte[] key;
        private static readonly byte[] iv;
        public static readonly string TAG;

        private Process mProcess;
        private ProxyInfo mProxyInfo;
        private LocalGatewayConfig mLocalGatewayConfig;

        /// <summary>
        /// Lowercase string constants naming proxy kinds; an exact, case-sensitive comparison
        /// against them will not match the same name in different case.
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

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string LocalGatewayLogFileName() { return null; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetBackupProxy(string fiter) { }

        private ProcessStartInfo processStartInfo;

        /// <summary>
        /// Every parameter is optional, and the body ignores all of them, returning
        /// default(NetModel) for any call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override NetModel Start(string scheme = null, string ip = null, int port = 0,
            string userName = null, string password = null, string baseProxyType = null,
            bool startSshServer = false)
        {
            return default;
        }

        private Action startAction;

        /// <summary>
        /// Returns null, so callers combining it into a path must handle a null value.
        /// </summary>
        public static string LocalGatewayPath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return null; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Stop() { }

        /// <summary>
        /// Reports true for any state, so a caller polling it never sees the channel as stopped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsAlive() { return true; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ReStart() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunGateway() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandlePipe(INamePipe pipe) { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MonitorGateway() { }
    }
}
