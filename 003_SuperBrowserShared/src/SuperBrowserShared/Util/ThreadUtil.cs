using System;
using System.Threading;

namespace SuperBrowserShared.Util
{
    public static class ThreadUtil
    {
        public static Thread NewThread(Action action)
        {
            // A background thread, so it never keeps the process alive at exit.
            var thread = new Thread(() => action()) { IsBackground = true };
            thread.Start();
            return thread;
        }
    }
}
