using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Model.Push
{
    /// <summary>
    /// 按 requestType 接收推送事件的对象
    /// </summary>
    public interface IPushObject
    {
        string GetEventName();

        void handlePushEvent(JObject data);
    }
}
