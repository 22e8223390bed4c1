using System;
using System.Collections.Concurrent;
using System.Threading;
using SuperBrowserShared;

namespace ZalteVo
{
    /// <summary>
    /// The host's work queues. The foreground queue runs its actions one at a time, in the order queued,
    /// on one thread (the host's UI thread); the background queue runs them on the thread pool.
    /// An action that throws is logged and the queue goes on.
    /// </summary>
    public static class Task
    {
        private static readonly BlockingCollection<Action> foreground = new BlockingCollection<Action>();

        static Task()
        {
            var thread = new Thread(() =>
            {
                foreach (Action action in foreground.GetConsumingEnumerable())
                    Run(action);
            }) { IsBackground = true, Name = "ZalteVo foreground" };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static void RunOnForegroundQuene(Action action)
        {
            foreground.Add(action);
        }

        public static void RunOnBackgroundQuene(Action action)
        {
            ThreadPool.QueueUserWorkItem(_ => Run(action));
        }

        private static void Run(Action action)
        {
            try { action(); }
            catch (Exception ex) { Logger.Info("ZalteVo.Task: " + ex); }
        }
    }
}
