using SuperBrowserShared.Model.NetChannel;

namespace ZalteVo.Proxy
{
    /// <summary>
    /// A profile browser's proxy as the page sends it, in the proxy channels' JSON shape.
    /// </summary>
    public class WebKitProxyInfo : ProxyInfo
    {
    }
}
