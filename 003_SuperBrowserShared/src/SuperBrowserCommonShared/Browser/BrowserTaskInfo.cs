/*
 * Runs one named step of a group of steps on a thread-pool task and reports group progress to a
 * callback as the percentage of steps in the shared list that count as finished. Run records the
 * start time, runs func, sets State to 2 and then reports progress. IsFinish also counts a step as
 * finished once it has run longer than 240000 timestamp units. Waiters either poll steps by tag or
 * block on this step's Depend tags, getting back 1 for success or a negative code. Wait and
 * dependency checks spin until Run has created the task, so Run must be called on every step that
 * others wait for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SuperBrowserCommonShared.Browser
{
    public class BrowserTaskInfo
    {
        public string Tag { get; private set; }
        //任务状态
        public int State { get; set; } = -1; //0：未开始，1：进行中，2：完成
        //任务运行时间
        public long RunTime { get; private set; }
        //错误消息
        public string Msg { get; set; } = "";
        //依赖其他任务TAG
        private List<string> Depend { get; set; }
        //网络状态
        public string NetState { get; set; } = "";

        /// <summary>
        /// Step body; it receives this step so it can set Msg, NetState or State itself.
        /// </summary>
        private readonly Action<BrowserTaskInfo> func;
        private readonly Action<int> progressCallback;
        /// <summary>
        /// Every step's finished count is taken over this list, its count is the progress
        /// denominator, and dependencies are looked up in it by tag, so it must not be empty when
        /// progress is reported.
        /// </summary>
        private readonly List<BrowserTaskInfo> taskList;
        /// <summary>
        /// Null until Run; Wait and WatiOtherTask spin on it.
        /// </summary>
        private Task task;
        private bool isRun;
        private long startTime;

        
        public BrowserTaskInfo(Action<int> progressCallback, List<BrowserTaskInfo> taskList, Action<BrowserTaskInfo> func, string tag, List<string> depend = null)
        {
            this.progressCallback = progressCallback;
            this.taskList = taskList;
            this.func = func;
            this.Tag = tag;
            this.Depend = depend;
        }

        //重置启动时间
        public void ReSetStartTime()
        {
            // Restarts the window that IsFinish measures the 240000 timeout against.
            this.startTime = Util.GetTimeStamp();
        }

        public Task Run()
        {
            this.task = Task.Run(() =>
            {
                string win = "task start :" + this.Tag;
                Console.WriteLine(win);

                try
                {
                    this.startTime = Util.GetTimeStamp();//记录启动时间 （开始算任务运行时间）
                    // Set after startTime so the timeout check never sees a running step with a
                    // stale start time.
                    this.isRun = true;//一旦进入run 就会开始任务
                    this.State = 1;//任务状态

                    // Because the catch below swallows any exception from func, the returned Task
                    // still completes normally; a failure shows only as State 2 with isRun false,
                    // and NotifyFinish is skipped.
                    this.func(this);//运行这个任务
                    this.State = 2;
                    // Example: with 3 of 4 steps finished the callback gets 100*3/4 = 75; integer
                    // division turns 1 of 3 into 33.
                    this.NotifyFinish();//完成任务后回调

                    try
                    {
                        string str = "task finish :" + this.Tag;
                        Console.WriteLine(str);
                    }
                    catch (Exception e)
                    {
                        string win2 = "task finish :" + this.Tag + e;
                        Console.WriteLine(win2);
                    }
                }
                catch (Exception e)
                {
                    // State becomes 2 even on failure, so steps polling by tag stop waiting.
                    this.State = 2;
                    this.isRun = false;

                    Console.WriteLine(e);
                }
            });

            return this.task;
        }

        //是否已经完成
        public bool IsFinish()
        {
            if (this.State == 2)
            {
                return true;
            }

            // Applies only while isRun is true; once timed out, State is forced to 2 and the step
            // counts as finished even if func is still running.
            if (Util.GetTimeStamp() - this.startTime > 240000 && this.isRun)
            {
                this.State = 2;
                this.isRun = false;

                Console.WriteLine("task finish (timeout) :" + this.Tag);
            }

            return this.State == 2;
        }

        //获取
        private int GetAllTaskSize()
        {
            return this.taskList.Count;
        }

        //获取已经完成任务大小
        private int GetFinishTaskSize()
        {
            int num = 0;
            foreach (BrowserTaskInfo taskInfo in this.taskList)
            {
                // IsFinish can flip a timed-out step to State 2 as a side effect of counting.
                if (taskInfo.IsFinish())
                {
                    num += 1;
                }
            }

            return num;
        }

        //如果所有任务完成后进度
        private void NotifyFinish()
        {
            this.progressCallback(100 * this.GetFinishTaskSize() / this.GetAllTaskSize());
        }


        //等待任务完成
        public void Wait()
        {
            // Polls every 100 ms with no limit until Run has assigned the task.
            while (this.task == null)
            {
                Thread.Sleep(100);
            }

            this.task.Wait();
        }

        //等待直关联任务完成
        public int WatiTaskByTags(List<string> tags)
        {
            // Polls until every step whose tag is in tags reports finished, including timed-out
            // ones, then checks this step's own dependencies.
            while (true)
            {
                int notFinishTaskCount = this.taskList.Count(t => tags.Contains(t.Tag) && !t.IsFinish());
                if (notFinishTaskCount <= 0)
                {
                    break;
                }

                Thread.Sleep(100);
            }

            string text;
            // The message is dropped; only the status code is returned.
            return this.WatiOtherTask(out text);
        }

        // 查询等待的内容
        public int WatiOtherTask(out string msg)
        {
            // With no dependencies, returns 1 when this step has not started or its task ran to
            // completion.
            if ((this.Depend == null || this.Depend.Count == 0) &&
                (this.task == null || this.task.Status == TaskStatus.RanToCompletion))
            {
                msg = "";
                return 1;
            }

            if (this.task != null && this.task.Status == TaskStatus.Faulted)
            {
                msg = this.Tag + " error :" + this.task.Exception;
                return -1;
            }

            if (this.Depend != null)
            {
                foreach (string dependTag in this.Depend)
                {
                    // Takes the first step with a matching tag; a missing tag returns -2.
                    BrowserTaskInfo taskInfo = this.taskList.Find((BrowserTaskInfo t) => t.Tag == dependTag);
                    if (taskInfo == null)
                    {
                        msg = this.Tag + " : 未找到依赖任务 " + dependTag;
                        return -2;
                    }

                    // A dependency that has not been Run yet is polled with no time limit.
                    while (taskInfo.task == null)
                    {
                        Thread.Sleep(100);
                    }

                    // Blocks this thread until the dependency's task ends.
                    if (!taskInfo.task.IsCompleted)
                    {
                        taskInfo.task.Wait();
                    }

                    // A dependency whose task ended without State 2 yields -3, and a faulted task
                    // yields -4; the first failing dependency in list order decides the result.
                    if (taskInfo.State != 2)
                    {
                        msg = "task " + this.Tag + " 目标任务" + dependTag + "没有完成";
                        return -3;
                    }

                    if (taskInfo.task.Status == TaskStatus.Faulted)
                    {
                        msg = this.Tag + " error :" + "depend " + taskInfo.task.Exception;
                        return -4;
                    }
                }
            }

            msg = "";
            return 1;
        }

        // 有任务完成时通知进度
        private void ReportProgress()
        {
            // Reports only after at least one step counts as finished.
            if (this.GetFinishTaskSize() > 0)
            {
                this.progressCallback(100 * this.GetFinishTaskSize() / this.GetAllTaskSize());
            }
        }


        private void OnTaskCompleted(Task task)
        {
            this.progressCallback(100 * this.GetFinishTaskSize() / this.GetAllTaskSize());
        }
    }
}
