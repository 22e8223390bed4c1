/*
 * Exposes analytics calls to page code, forwarding each one to NativeIMP.SensorsAnalysisHelper
 * when that helper is set and doing nothing otherwise. The constructor registers login, logout and
 * pre-logout callbacks with SSOManager, so these handlers are attached as soon as an instance
 * exists. The timed and page events pass null as the last argument and resolve their promise with
 * null right after forwarding. The caller therefore learns only that the call returned, not
 * whether any event was recorded.
 */
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Managers;
using SuperBrowserShared.Native;
using System.Runtime.CompilerServices;

namespace SuperBrowserShared.Modules
{
    public class AnalysisModule : BaseNativeModule
    {
        public override string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AnalysisModule()
        {
            // Each constructed instance registers its own three handlers, so creating the module
            // twice adds the callbacks twice.
            SSOManager.AddLoginListener(OnLogin);
            SSOManager.AddLogoutListener(OnLogout);
            SSOManager.AddPreLogoutListener(OnPreLogout);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [NativeMethod]
        public void GetClientSession(IPromise promise)
        {
            // 客户端的公共属性(平台、版本、设备ID、系统、屏幕), 页面的统计事件带上它们
            promise.Resolve(NativeIMP.SensorsAnalysisHelper?.GetClientProperties());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [NativeMethod]
        public void GetStoreSession(IPromise promise)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [NativeMethod]
        public void RecordCountEvent(string key, JObject data)
        {
            // The null-conditional call turns this into a no-op when no helper is installed, and
            // with no promise the caller gets no completion signal either way.
            NativeIMP.SensorsAnalysisHelper?.RecordCountEvent(key, data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [NativeMethod]
        public void RecordStartTimeEvent(string key, string tag, IPromise promise)
        {
            // The promise resolves with null even when the helper is missing, because the ?.
            // operator skips the call silently.
            NativeIMP.SensorsAnalysisHelper?.RecordStartTimeEvent(key, tag, null);
            promise.Resolve(null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [NativeMethod]
        public void RecordEndTimeEvent(string key, string tag, JObject data, IPromise promise)
        {
            // Only the end call carries the data object; the matching start call sends none.
            NativeIMP.SensorsAnalysisHelper?.RecordEndTimeEvent(key, tag, data, null);
            promise.Resolve(null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [NativeMethod]
        public void RecordEnterPageEvent(string key, string tag, JObject data, IPromise promise)
        {
            // Entering a page forwards data, while the exit call below sends only key and tag.
            NativeIMP.SensorsAnalysisHelper?.RecordEnterPageEvent(key, tag, data, null);
            promise.Resolve(null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [NativeMethod]
        public void RecordExitPageEvent(string key, string tag, IPromise promise)
        {
            NativeIMP.SensorsAnalysisHelper?.RecordExitPageEvent(key, tag, null);
            promise.Resolve(null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [NativeMethod]
        public void RecordStatisticalCountEvent(string key, JObject data)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [NativeMethod]
        public void RecordSysInfoEvent(JObject data)
        {
        }

        /// <summary>
        /// Runs through SSOManager because of the registration in the constructor, not through a
        /// page call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnLogin(JObject result)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnLogout(string userId, string type, string msg)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnPreLogout(string userId, string info)
        {
        }
    }
}
