using System.Collections.Generic;
using NoticeUI;

namespace UIShared
{
    /// <summary>
    /// 把回調結果轉給已登記的觀察者
    /// </summary>
    public class CallbackMessager
    {
        public static CallbackMessager Instance { get; } = new CallbackMessager();

        private readonly List<ICallbackObserver> observers = new List<ICallbackObserver>();

        public void Register(ICallbackObserver observer)
        {
            // Registering the same observer twice still gives it only one callback.
            lock (observers)
                if (!observers.Contains(observer))
                    observers.Add(observer);
        }

        public void Notify(string callback)
        {
            ICallbackObserver[] list;
            // A snapshot taken under the lock lets observers register during Notify. The callbacks
            // then run outside the lock.
            lock (observers)
                list = observers.ToArray();
            foreach (var item in list)
                item.OnCallback(callback);
        }
    }
}
