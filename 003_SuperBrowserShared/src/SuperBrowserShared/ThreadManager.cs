using System;
using System.Threading.Tasks;

namespace SuperBrowserShared
{
    /// <summary>
    /// Worker queues: each instance runs what is submitted to it one at a time, in order, off the caller's thread.
    /// </summary>
    public class ThreadManager
    {
        private static readonly ThreadManager logicProcessing = new ThreadManager();
        private static readonly ThreadManager logicAssist = new ThreadManager();
        private Task last = Task.FromResult(0);

        public static ThreadManager GetLogicProcessingInstance()
        {
            return logicProcessing;
        }

        public static ThreadManager GetLogicAssistInstance()
        {
            return logicAssist;
        }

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

        public Task Submit(Action action)
        {
            lock (this)
                return last = last.ContinueWith(previous =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        Logger.Info($"ThreadManager task error msg={ex.Message}\n{ex.StackTrace}");
                    }
                });
        }
    }
}
