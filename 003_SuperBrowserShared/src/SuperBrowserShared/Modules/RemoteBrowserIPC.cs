/*
 * Relays a JSON message and its promise to one of two remote peers: SendToWeb hands it to
 * CEFApp.RemoteParent and SendToApp to CEFApp.RemoteChild, each inside
 * SBB.ApplicationContext.Invoke.
 */
using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Modules
{
    public class RemoteBrowserIPC : BaseNativeModule
    {
        public override string Name => nameof(RemoteBrowserIPC);

        [NativeMethod]
        public void SendToWeb(JObject data, IPromise promise)
        {
            SBB.ApplicationContext.Invoke(() =>
            {
                // With no parent attached, the message is dropped and this code never settles the
                // promise.
                if (this.CEFApp.RemoteParent != null)
                {
                    this.CEFApp.RemoteParent.OnMessageReceived(data, promise);
                }
            });
        }

        [NativeMethod]
        public void SendToApp(JObject data, IPromise promise)
        {
            SBB.ApplicationContext.Invoke(() =>
            {
                // The same rule applies here: a missing child drops the message.
                if (this.CEFApp.RemoteChild != null)
                {
                    this.CEFApp.RemoteChild.OnMessageReceived(data, promise);
                }
            });
        }

    }
}
