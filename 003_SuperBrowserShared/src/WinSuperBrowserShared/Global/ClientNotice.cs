using Newtonsoft.Json.Linq;
using SuperBrowserShared.IO;
using SuperBrowserShared.Model;
using SuperBrowserShared.Model.Notice;
using SuperBrowserShared.Model.Push;
using SuperBrowserShared.Tool.Status;
using SuperBrowserShared.Tool.UI;
using SuperBrowserShared.web;
using System;

namespace WinSuperBrowserShared.Global
{
    /// <summary>
    /// Receives push callbacks (new messages, pop-up alerts, new plugins) and user callbacks
    /// (login, pre-logout, logout).
    /// </summary>
    public class ClientNotice : IPushObserver, IUserObserver
    {
        private static readonly string TAG = "ClientNotice";

        public ClientNotice() { }

        public void RecoderNotices(string name, string msgId, string msgTitle) { }

        public void Stop() { }

        private void zk(string msgJson, Action<string> act) { }

        public void OnHasNewMsg() { }

        /// <summary>
        /// popMsgIds carries the ids of the pop-up messages that were pushed.
        /// </summary>
        public void OnHasNewPopMsg(JArray popMsgIds) { }

        public void OnLogin(JObject result) { }

        public void OnLogout(string userId, string type, string msg) { }

        public void OnNewPlugin() { }

        /// <summary>
        /// Runs before OnLogout for the same user, given the user id and an info text.
        /// </summary>
        public void OnPreLogout(string userId, string info) { }
    }
}
