namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// One protocol of a group line as it is sent to the election server: the line's config for that protocol.
    /// </summary>
    public class ServerConfig
    {
        public string ProxyType { get; set; }
        public string ConfigBaseInfo { get; set; }
        public string FailUri { get; set; }
        public string ConfigInfo { get; set; }
        public string LineId { get; set; }
        public string Domain { get; set; }
        public string Startup_Ip { get; set; }
        public string Startup_Port { get; set; }
    }
}
