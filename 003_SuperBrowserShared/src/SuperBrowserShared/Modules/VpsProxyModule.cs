/*
 * Starts a local helper executable, reads the JSON-RPC port it prints, and sends commands to it
 * over 127.0.0.1. InitService must succeed before ImportIp can work, because Send refuses to call
 * unless the process is alive and the RPC helper reports a connection. The last imported address
 * is kept in ImportIpaddr and sent again on each later InitService, so a restarted process
 * receives it too.
 */
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Helpers;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace SuperBrowserShared.Modules
{
    public class VpsProxyModule : BaseNativeModule
    {
        public static string Tag = "vpsProxy";

        public static string ProxyDirName = "CustomComponents";

        public static string ProxyPath;

        public static string ProxyServiceApp;

        public static string ProxyViewAppName = "SelroraProxyServiceManger";

        private JsonRpcCallHelper rpcHelper;

        private Process SbProxy;

        private string ImportIpaddr;

        public override string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return null;
            }
        }

        static VpsProxyModule()
        {
            // For example, a runtime folder of C:\app gives C:\app\CustomComponents and
            // C:\app\CustomComponents\SbProxy.exe.
            ProxyPath = LayoutHelper.GetRuntimeFolder() + "\\" + ProxyDirName;
            ProxyServiceApp = ProxyPath + "\\" + "SbProxy.exe";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public VpsProxyModule()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool Send(string funcName, string parms)
        {
            // Returns false without logging when there is no live connection.
            if (!IsContented())
                return false;
            JObject answer = rpcHelper.Call(funcName, parms);
            WriteLog(funcName + " " + parms + ": " + answer);
            // Success only means the reply has no "error" key, since the JObject indexer returns
            // null for a missing key.
            return answer["error"] == null;
        }

        private void WriteLog(string msg)
        {
            Logger.Info(Tag + ": " + msg);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [NativeMethod]
        public bool IsContented(IPromise promise = null)
        {
            // The checks short-circuit in order, so HasExited is read only when SbProxy is not
            // null.
            bool contented = SbProxy != null && !SbProxy.HasExited && rpcHelper != null && rpcHelper.IsConnected;
            promise?.Resolve(contented);
            return contented;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [NativeMethod]
        public void InitService(bool showSbProxy, IPromise promise)
        {
            try
            {
                // A new process starts only when the current one is gone or disconnected;
                // otherwise the existing one is reused.
                if (!IsContented())
                {
                    // SbProxy writes the port of its JSON-RPC service as its first line
                    SbProxy = Process.Start(new ProcessStartInfo(ProxyServiceApp, showSbProxy ? "--show" : "") { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = ProxyPath });
                    // ReadLine blocks until that first line arrives. A null or non-numeric line
                    // makes int.Parse throw, and the catch then rejects the promise.
                    rpcHelper = new JsonRpcCallHelper("127.0.0.1", int.Parse(SbProxy.StandardOutput.ReadLine()));
                    rpcHelper.Content();
                }
                if (ImportIpaddr != null)
                    Send("ImportIp", ImportIpaddr);
                // Resolves with the current connection state, which can be false without the
                // promise being rejected.
                promise.Resolve(IsContented());
            }
            catch (Exception ex)
            {
                WriteLog("InitService " + ex);
                promise.Reject(ex.Message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [NativeMethod]
        public void ImportIp(string ipaddr, IPromise promise)
        {
            // Fails both when the connection is missing and when the RPC reply contains an error.
            if (!Send("ImportIp", ipaddr))
            {
                promise.Reject("import failed: " + ipaddr);
                return;
            }
            // The address is stored only after a successful send, so a rejected address is never
            // replayed by InitService.
            ImportIpaddr = ipaddr;
            promise.Resolve(true);
        }
    }
}
