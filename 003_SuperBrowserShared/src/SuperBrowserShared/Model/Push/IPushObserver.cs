using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Model.Push
{
    /// <summary>
    /// 推送消息的观察者
    /// </summary>
    public interface IPushObserver
    {
        void OnHasNewMsg();

        /// <summary>
        /// The ids arrive as a JSON array.
        /// </summary>
        void OnHasNewPopMsg(JArray popMsgIds);

        void OnNewPlugin();
    }
}
