namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// The election server's answer for a socks5/http/https line: status and the node's address.
    /// </summary>
    public class Socks5ServerModel
    {
        public string status;
        public string ip;
    }
}
