/*
 * Exposes the workbench features to callers as native methods that each answer through a promise.
 * They open a new tab in the workbench, hand back the domain list, and start or stop the proxy
 * gateway singleton. They also report that singleton's enable_proxy flag.
 */
using Newtonsoft.Json.Linq;
using Renci.SshNet;
using SuperBrowserShared.Model;
using SuperBrowserShared.Native;

namespace SuperBrowserShared.Modules
{
    public class AccelerationModule : BaseNativeModule
    {
        public override string Name
        {
            get { return ""; }
        }

        /// \:新建标签页
        [NativeMethod]
        public void CreateNewTab(IPromise promise)
        {
            // 标签页开在工作台中
            promise.Resolve(BrowserManagerModel.OpenWorkbench());
        }

        /// \:获取官网域名
        [NativeMethod]
        public void WelvozoDomains(IPromise promise)
        {
            // Returns the static PacGatewayMode.WelvozoDomainList as it is, without starting the
            // gateway.
            promise.Resolve(PacGatewayMode.WelvozoDomainList);
        }

        /// \:启动或者停止工作台代理功能
        [NativeMethod]
        public void WorkbenchProxyEnable(string value, IPromise promise)
        {
            // 启动后 core 配置完成时 enable_proxy 才为 true, 由 GetWorkbenchProxyStatus 查询
            if (value == "true" || value == "1")
                PacGatewayMode.GetInstance().Start();
            else
                PacGatewayMode.GetInstance().Stop();
            // Only the strings "true" and "1" start the proxy; any other value, null included,
            // stops it. The promise resolves with no value once Start or Stop returns.
            promise.Resolve();
        }

        /// \:获取工作台代理当前状态
        [NativeMethod]
        //\获取工作台代理当前状态
        public void GetWorkbenchProxyStatus(IPromise promise)
        {
            // Reads enable_proxy from the same singleton that WorkbenchProxyEnable starts and
            // stops.
            promise.Resolve(PacGatewayMode.GetInstance().enable_proxy);
        }

        /// \:服务端工作台代理当前状态
        [NativeMethod]
        //\服务端工作台代理当前状态
        public void GetServerWorkbenchProxyStatus(IPromise promise)
        {
        }
    }
}
