using System.Collections.Concurrent;

namespace SuperBrowserShared.Model.NetChannel.Channel
{
    /// <summary>
    /// No proxy: the browser goes out directly. One instance per browser.
    /// </summary>
    public class DirectChannel : NetChannelBase
    {
        private static readonly ConcurrentDictionary<string, DirectChannel> mInstances = new ConcurrentDictionary<string, DirectChannel>();

        public static DirectChannel NewDirectChannelInstance(string browserId)
        {
            return mInstances.GetOrAdd(browserId, id => new DirectChannel());
        }

        public static new void Clear()
        {
            mInstances.Clear();
        }

        public override NetModel Start(string scheme = null, string ip = null, int port = 0, string userName = null, string password = null, string baseProxyType = null, bool startSshServer = false)
        {
            return new NetModel { Scheme = "direct" };
        }
    }
}
