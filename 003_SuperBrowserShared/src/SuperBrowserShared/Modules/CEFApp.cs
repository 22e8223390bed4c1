using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Modules
{
    /// <summary>
    /// The host's browser app: the remote browser it is attached to (parent) and the one attached to it (child).
    /// </summary>
    public class CEFApp
    {
        public IRemoteBrowser RemoteParent { get; set; }

        public IRemoteBrowser RemoteChild { get; set; }
    }

    /// <summary>
    /// A remote browser that takes a page's message and settles the sender's promise with its page's answer.
    /// </summary>
    public interface IRemoteBrowser
    {
        void OnMessageReceived(JObject data, IPromise promise);
    }
}
