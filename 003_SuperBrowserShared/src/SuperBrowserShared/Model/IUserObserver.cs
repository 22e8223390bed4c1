using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Model
{
    /// <summary>
    /// 用户登录、注销的观察者
    /// </summary>
    public interface IUserObserver
    {
        void OnLogin(JObject result);

        void OnPreLogout(string userId, string info);

        void OnLogout(string userId, string type, string msg);
    }
}
