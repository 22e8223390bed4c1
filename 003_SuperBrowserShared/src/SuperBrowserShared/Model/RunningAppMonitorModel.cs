/*
 * Implements IUserObserver with login, logout and pre-logout handlers that take no action. Its
 * static Init and UploadLog methods have empty bodies, so calling them in any order has no effect.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Model
{
    public class RunningAppMonitorModel : IUserObserver
    {
        private static readonly string TAG;
        static RunningAppMonitorModel()
        {
            // The static constructor sets TAG once, before the type is first used.
            TAG = "RunningAppMonitorModel";
        }

        public static void Init()
        {

        }

        public void OnLogin(JObject result)
        {
        }

        public void OnLogout(string userId, string type, string msg)
        {
        }

        public void OnPreLogout(string userId, string info)
        {
        }

        public static void UploadLog()
        {
            
        }
    }
}
