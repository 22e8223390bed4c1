namespace SuperBrowserCommonShared.Helpers
{
    /// <summary>
    /// 按键取锁对象，锁表与 LockHelpers.GetKeyValueLock 共用
    /// </summary>
    public class LockHub
    {
        public static LockHub Instance { get; } = new LockHub();

        public object GetLockByKeyAsObj(string key)
        {
            // Locks taken here and through LockHelpers on the same key exclude each other.
            return LockHelpers.GetKeyValueLock(key);
        }
    }
}
