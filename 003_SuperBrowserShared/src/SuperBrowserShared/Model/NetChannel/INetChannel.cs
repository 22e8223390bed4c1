namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// A browser's network channel, as NetChannelManager starts and stops it.
    /// </summary>
    public interface INetChannel
    {
        NetModel Start(string scheme = null, string ip = null, int port = 0, string userName = null, string password = null, string baseProxyType = null, bool startSshServer = false);

        void Stop();
    }
}
