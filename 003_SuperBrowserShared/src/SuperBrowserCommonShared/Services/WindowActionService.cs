using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Managers;

namespace SuperBrowserCommonShared.Services
{
    public static class WindowActionService
    {
        /// <summary>
        /// One window's message to another (the target window's name is its SBWindowEnum name).
        /// </summary>
        public static bool SendMessageToWindow(SBWindowEnum from, SBWindowEnum to, SBWindowMessageAction action, JObject info)
        {
            info["from"] = from.ToString();
            return SBWindowManager.Instance().post(to.ToString(), new SBWindowMessage(to, SBWindowMessageContent.Create(action, info)));
        }
    }
}
