using System;
using Newtonsoft.Json.Linq;

namespace SuperBrowserCommonShared.Managers
{
    /// <summary>
    /// The sign-in session's listeners: told of a login (its result), a logout (user, type, message)
    /// and the moment before a logout (user, info).
    /// </summary>
    public static class SSOManager
    {
        public static event Action<JObject> Login;
        public static event Action<string, string, string> Logout;
        public static event Action<string, string> PreLogout;

        public static void AddLoginListener(Action<JObject> listener) => Login += listener;

        public static void AddLogoutListener(Action<string, string, string> listener) => Logout += listener;

        public static void AddPreLogoutListener(Action<string, string> listener) => PreLogout += listener;
    }
}
