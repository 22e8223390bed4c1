using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Native
{
    /// <summary>
    /// 浏览器消息通知接口 (implemented by SuperBrowser.Model.WinMenu.WinMenu)
    /// </summary>
    public interface IBrowserNotify
    {
        bool OnNotifyNewMsg(JObject jsonData);
    }
}
