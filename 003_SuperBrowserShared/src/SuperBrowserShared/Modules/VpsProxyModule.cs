using SuperBrowserCommonShared.Helpers;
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
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [NativeMethod]
        public bool IsContented(IPromise promise = null)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [NativeMethod]
        public void InitService(bool showSbProxy, IPromise promise)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [NativeMethod]
        public void ImportIp(string ipaddr, IPromise promise)
        {
        }
    }
}
