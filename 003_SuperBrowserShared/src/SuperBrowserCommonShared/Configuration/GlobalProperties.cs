using Newtonsoft.Json.Linq;

namespace SuperBrowserCommonShared.Configuration
{
    /// <summary>
    /// 程序范围的登录状态：当前用户、活动窗信息、任务系统开关
    /// </summary>
    public class GlobalProperties
    {
        private static readonly GlobalProperties instance = new GlobalProperties();

        public UserInfo CurrentUser { get; private set; }
        public bool IsLogin { get; private set; }
        public JToken ActivityWindowInfo { get; private set; }
        public bool TaskSystemOn { get; private set; }

        /// <summary>
        /// Null until OnLogin sets a user.
        /// </summary>
        public static string UserId => instance.CurrentUser?.UserId;

        public static GlobalProperties Instance()
        {
            return instance;
        }

        /// <summary>
        /// Replaces all four values at once, so callers must pass the full state each time.
        /// </summary>
        public void OnLogin(UserInfo userInfo, bool isLogin, JToken activityWindowInfo, bool taskSystemOn)
        {
            CurrentUser = userInfo;
            IsLogin = isLogin;
            ActivityWindowInfo = activityWindowInfo;
            TaskSystemOn = taskSystemOn;
        }
    }
}
