namespace NoticeUI
{
    public static class CallbackObserverExtensions
    {
        /// <summary>
        /// 頁面動作完成（result 為 true）時把動作類型交給觀察者
        /// </summary>
        public static void NotifyCallBack(this ICallbackObserver observer, string actionType, bool result)
        {
            // A false result is dropped, and the observer never hears of it.
            if (result)
                observer.OnCallback(actionType);
        }
    }
}
