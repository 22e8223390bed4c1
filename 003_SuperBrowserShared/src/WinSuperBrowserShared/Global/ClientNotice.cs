using Newtonsoft.Json.Linq;
using NoticeShared;
using SuperBrowserShared.Model;
using SuperBrowserShared.Model.Push;
using SuperBrowserShared.Native;
using System;
using System.Collections.Concurrent;
using WinSuperBrowserShared.Util;

namespace WinSuperBrowserShared.Global
{
    /// <summary>
    /// Receives push callbacks (new messages, pop-up alerts, new plugins) and user callbacks
    /// (login, pre-logout, logout).
    /// </summary>
    public class ClientNotice : IPushObserver, IUserObserver
    {
        private static readonly string TAG = "ClientNotice";

        // 已交给通知弹窗的通知：消息 id → 标题
        private readonly ConcurrentDictionary<string, string> notices = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Becomes the notice helper: the popup's replies come back to zk.
        /// </summary>
        public ClientNotice()
        {
            NativeIMP.SetNoticeHelper(NoticeClientModel.GetInstance(zk));
        }

        /// <summary>
        /// Records the notice and hands it to the notice popup.
        /// </summary>
        public void RecoderNotices(string name, string msgId, string msgTitle)
        {
            notices[msgId] = msgTitle;
            NativeIMP.NoticeHelper?.Send(new NoticeInfo { Action = name, MessageId = msgId, Title = msgTitle, NoticeType = MessageType.Information });
        }

        public void Stop()
        {
            notices.Clear();
            NativeIMP.NoticeHelper?.Stop();
        }

        /// <summary>
        /// The popup's reply (close, next or a button's callback); a close ends the recorded notices.
        /// </summary>
        private void zk(string msgJson, Action<string> act)
        {
            LogUtils.v(TAG, "notice reply: " + msgJson);
            if (msgJson == Client.CloseAction)
                notices.Clear();
        }

        public void OnHasNewMsg() { }

        /// <summary>
        /// popMsgIds carries the ids of the pop-up messages that were pushed.
        /// </summary>
        public void OnHasNewPopMsg(JArray popMsgIds)
        {
            foreach (var id in popMsgIds)
                RecoderNotices(nameof(OnHasNewPopMsg), (string)id, null);
        }

        public void OnLogin(JObject result) { }

        public void OnLogout(string userId, string type, string msg)
        {
            notices.Clear();
        }

        public void OnNewPlugin() { }

        /// <summary>
        /// Runs before OnLogout for the same user, given the user id and an info text.
        /// </summary>
        public void OnPreLogout(string userId, string info) { }
    }
}
