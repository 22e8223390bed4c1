/*
 * Exposes two native methods under the module name ShopBugReport that pass their arguments to
 * HttpHelper and settle the caller's promise from the returned task. A null result rejects with
 * API_ERROR, a Success code resolves with the response Data, and any other code rejects with the
 * server's own Code and Msg. PluginPeportPutNew follows the same path and also passes taskType.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Modules
{
    public class ShopReportModule : BaseNativeModule
    {
        public override string Name => "ShopBugReport";

        [NativeMethod]
        public void PluginPeportPut(string code, string name, string data, int type, IPromise promise)
        {
            HttpHelper.PluginPeportPut(code, name, data, type).ContinueWith(task =>
            {
                // The continuation runs once the request task has finished, so reading Result here
                // does not wait; a null Result counts as a network failure rather than a server
                // reply.
                if (task.Result == null)
                {
                    promise.Reject(NativeModuleError.API_ERROR, "Network connect error");
                    return;
                }
                if (task.Result.Code == (int)BackApiCode.Success)
                {
                    promise.Resolve(task.Result.Data);
                    return;
                }

                promise.Reject(task.Result.Code, task.Result.Msg);
            });
        }

        [NativeMethod]
        public void PluginPeportPutNew(string code, string name, string data, int type, string taskType, IPromise promise)
        {
            HttpHelper.PluginPeportPutNew(code, name, data, type, taskType).ContinueWith(task =>
            {
                if (task.Result == null)
                {
                    promise.Reject(NativeModuleError.API_ERROR, "Network connect error");
                    return;
                }
                if (task.Result.Code == (int)BackApiCode.Success)
                {
                    promise.Resolve(task.Result.Data);
                    return;
                }

                promise.Reject(task.Result.Code, task.Result.Msg);
            });
        }
    }
}
