using System.Collections.Concurrent;

namespace SuperBrowserShared.UI.popmsg
{
    /// <summary>
    /// 推送消息缓存（消息 id → 消息），推送重新签到后清空
    /// </summary>
    public class MsgCache
    {
        /// <summary>
        /// One process-wide cache; the concurrent map lets several threads use it without a lock.
        /// </summary>
        private static readonly MsgCache instance = new MsgCache();

        private readonly ConcurrentDictionary<string, string> messages = new ConcurrentDictionary<string, string>();

        public static MsgCache GetInstance()
        {
            return instance;
        }

        public void Clear()
        {
            messages.Clear();
        }
    }
}
