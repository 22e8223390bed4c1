using System;
using System.Collections.Generic;

namespace SuperBrowserShared
{
    /// <summary>
    /// The push connection as PushModule sees it: the events the pages listen to and the connection's state.
    /// Connected and Send are set by the push client (Model/Push, not in this build yet); until then it is
    /// not connected and sends nothing.
    /// </summary>
    public class PushServer
    {
        public static PushServer Instance { get; } = new PushServer();

        public readonly HashSet<string> Events = new HashSet<string>();

        public bool Connected { get; set; }

        /// <summary>Sends (event, data, wait for the answer); true when sent.</summary>
        public Func<string, string, bool, bool> Send { get; set; }

        public void GetConnetStatus(Action<bool> callback)
        {
            callback(Connected);
        }

        public void RegPushEvent(string eventName)
        {
            lock (Events)
                Events.Add(eventName);
        }

        public void SendMessage(string eventName, string data, bool needAnswer, Action<bool> callback)
        {
            callback(Connected && Send != null && Send(eventName, data, needAnswer));
        }
    }
}
