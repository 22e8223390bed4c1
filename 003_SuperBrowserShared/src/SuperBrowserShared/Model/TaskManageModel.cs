/*
 * Exposes one shared BrowserTaskManager and a queue-limit check that returns true for every
 * profile. StartNewCustom runs func on the given scheduler through Task.Factory.StartNew with no
 * cancellation token, and returns the started Task<T> typed as object.
 */
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using SuperBrowserCommonShared.Helpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace SuperBrowserShared.Model
{
    public static class TaskManageModel
    {
        public static BrowserTaskManager BrowserTaskManage { get; } = new BrowserTaskManager();

        // 是否受等待队列长度的限制
        public static bool IsWaitQueueLimited(BrowserProgress.BrowserProfile profile)
        {
            return true;
        }

        public class BrowserTaskManager
        {
            public object StartNewCustom<T>(Func<object, T> func, object state, System.Threading.Tasks.TaskScheduler scheduler, System.Threading.Tasks.TaskCreationOptions options, System.Threading.Tasks.TaskContinuationOptions continuation)
            {
                // Callers must cast the result back to Task<T> to wait on it or read its value.
                return System.Threading.Tasks.Task.Factory.StartNew(func, state, CancellationToken.None, options, scheduler);
            }
        }
    }
}
