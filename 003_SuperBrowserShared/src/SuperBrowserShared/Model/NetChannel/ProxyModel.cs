namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// An allotted upstream relay proxy.
    /// </summary>
    public class ProxyModel
    {
        public string IP { get; set; }
        public string Port { get; set; }
    }
}
