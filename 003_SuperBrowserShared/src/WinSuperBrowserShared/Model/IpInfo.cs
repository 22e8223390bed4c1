using System.Net;

namespace WinSuperBrowserShared.Model
{
    /// <summary>
    /// One IPv4 address of a network adapter, its mask and the adapter's name.
    /// </summary>
    public class IpInfo
    {
        public IPAddress Ip { get; set; }
        public IPAddress Mask { get; set; }
        public string Info { get; set; }
    }
}
