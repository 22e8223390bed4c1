using ZalteVo.Proxy;

namespace ZalteVo.Model
{
    /// <summary>
    /// A ZalteVo profile browser's launch: profile, proxy, first page, new tab or window, the thread it starts from.
    /// </summary>
    public class StarBrowseInfo
    {
        public string BrowserId { get; set; }
        public WebKitProxyInfo ProxyInfo { get; set; }
        public string LaunchUrl { get; set; }
        public bool IsNewTab { get; set; }
        public int StartThreadId { get; set; }
    }
}
