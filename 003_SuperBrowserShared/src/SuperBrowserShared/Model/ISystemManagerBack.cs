namespace SuperBrowserShared.Model
{
    /// <summary>
    /// 登录观察者中的系统管理回调：收到每次登录的结果与 ERP 回复
    /// </summary>
    public interface ISystemManagerBack
    {
        void OnLogin(object result, object erpMode);
    }
}
