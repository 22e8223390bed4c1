using Newtonsoft.Json.Linq;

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
            PushServer.Instance.GetConnetStatus((status) =>
            {
                promise.Resolve(new
                {
                    connected = status
                });
            });
        }

        [NativeMethod]
        public void RegPushEvent(string eventName, IPromise promise)
        {
            PushServer.Instance.RegPushEvent(eventName);
            promise.Resolve(new
            {
                success = true
            });
        }

        [NativeMethod]
        public void PushData(string eventName, JObject data, IPromise promise)
        {
            PushServer.Instance.SendMessage(eventName,data.ToString(),true, (send) =>
            {
                promise.Resolve(new
                {
                    sended = send
                });
            });
        }
    }
}
