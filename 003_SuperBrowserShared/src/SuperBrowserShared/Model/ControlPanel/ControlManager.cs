using System;
using System.Collections.Concurrent;

namespace SuperBrowserShared.Model.ControlPanel
{
    /// <summary>
    /// Routes the control panel's actions to the handler posted for a shop; the last post for a shop wins.
    /// </summary>
    public class ControlManager
    {
        private static readonly ControlManager instance = new ControlManager();

        private readonly ConcurrentDictionary<string, Func<string, bool>> handlers = new ConcurrentDictionary<string, Func<string, bool>>();

        public static ControlManager GetInstance()
        {
            return instance;
        }

        public void Post(string shopId, Func<string, bool> handler)
        {
            handlers[shopId] = handler;
        }

        /// <summary>
        /// Hands action to the shop's handler; false when no handler is posted or it leaves the action unhandled.
        /// </summary>
        public bool Send(string shopId, string action)
        {
            return handlers.TryGetValue(shopId, out var handler) && handler(action);
        }
    }
}
