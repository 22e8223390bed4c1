using System;
using System.Threading.Tasks;

namespace SuperBrowserCommonShared.Managers
{
    public static class ThreadManager
    {
        /// <summary>
        /// Runs the task on the thread pool; an error is logged under the task's name.
        /// </summary>
        public static Task PostTaskToThreadPool(string name, Action action)
        {
            return Task.Run(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    WinSuperBrowserShared.Util.LogUtils.v(name, e.ToString());
                }
            });
        }
    }
}
