/*
 * Exposes push operations to script callers as the "push" module, forwarding each call to the
 * shared PushModel instance and resolving the caller's promise with a small anonymous result
 * object.
 */
using Newtonsoft.Json.Linq;
using SuperBrowserShared.Model.Push;

namespace SuperBrowserShared.Modules
{
    public class PushModule : BaseNativeModule
    {        
        public override string Name => "push";

        public PushModule()
        {
        }


        [NativeMethod]
        public void GetConnetStatus(IPromise promise)
        {
            PushModel.GetInstance().GetConnetStatus((status) =>
            {
                // Resolved only inside PushModel's callback, so the caller waits until the status
                // arrives.
                promise.Resolve(new
                {
                    connected = status
                });
            });
        }

        [NativeMethod]
        public void RegPushEvent(string eventName, IPromise promise)
        {
            PushModel.GetInstance().RegPushEvent(eventName);
            // Reports success right after registering, since RegPushEvent returns nothing to
            // check.
            promise.Resolve(new
            {
                success = true
            });
        }

        [NativeMethod]
        public void PushData(string eventName, JObject data, IPromise promise)
        {
            // The JSON payload is sent as text via ToString.
            PushModel.GetInstance().SendMessage(eventName,data.ToString(),true, (send) =>
            {
                promise.Resolve(new
                {
                    sended = send
                });
            });
        }
    }
}
