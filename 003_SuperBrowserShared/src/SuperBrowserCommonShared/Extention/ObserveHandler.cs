using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SuperBrowserCommonShared.Extention
{
    /// <summary>
    /// 把一个通知分别交给每个观察者（各自一个任务），RunStop 最多等待给定的时间
    /// </summary>
    public class ObserveHandler<T>
    {
        private readonly List<T> observers;
        private readonly List<Action<T>> actions = new List<Action<T>>();
        private string tag;

        public ObserveHandler(IEnumerable<T> observers)
        {
            this.observers = observers.ToList();
        }

        public ObserveHandler<T> Subscribe(string tag, Action<T> action)
        {
            // Only the last tag is kept, and it labels the timeout log for every action.
            this.tag = tag;
            actions.Add(action);
            return this;
        }

        /// <summary>
        /// True when every observer finished within the time.
        /// </summary>
        public bool RunStop(TimeSpan timeout)
        {
            // One task per observer and action pair: 2 observers with 3 actions start 6 tasks.
            var tasks = observers.SelectMany(o => actions.Select(a => Task.Run(() => a(o)))).ToArray();
            // Tasks still running at the timeout keep running and are simply no longer waited for;
            // a faulted action makes WaitAll throw an AggregateException out of RunStop.
            bool done = Task.WaitAll(tasks, timeout);
            if (!done)
                WinSuperBrowserShared.Util.LogUtils.v(tag, "observers still running after " + timeout);
            return done;
        }
    }
}
