using System;
using SuperBrowserCommonShared.Helpers;

namespace SuperBrowserCommonShared
{
    /// <summary>
    /// 定时任务：交给 TaskHelpers 的循环调度执行
    /// </summary>
    public static class TasksTask
    {
        /// <summary>
        /// interval 毫秒后执行 action；repeat 为 true 时每隔 interval 重复执行
        /// </summary>
        public static void ScheduleAsync(int interval, Action action, string tag = null, bool repeat = false)
        {
            TaskHelpers.RunLoop(() =>
            {
                action();
                return repeat ? interval : -1;
            }, interval, tag ?? "");
        }
    }
}
