using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace SuperBrowserShared.Model
{
    public static class DeleteRetryHelper
    {
        /// <summary>
        /// Runs action up to retries + 1 times, waiting delay ms after a failure; report gets the try count and whether it succeeded.
        /// </summary>
        public static void PerformActionWithRetries(Action action, int retries, int delay, Action<int, bool> report)
        {
            for (int count = 1; ; count++)
            {
                try
                {
                    action();
                    report?.Invoke(count, true);
                    return;
                }
                catch (Exception) when (count <= retries)
                {
                    report?.Invoke(count, false);
                    Thread.Sleep(delay);
                }
                catch (Exception)
                {
                    report?.Invoke(count, false);
                    return;
                }
            }
        }
    }
}
