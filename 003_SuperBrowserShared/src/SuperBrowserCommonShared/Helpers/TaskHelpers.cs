/*
 * Schedules background work on a TaskFactory that Init builds in the primary process, with a
 * limited-concurrency scheduler allowing one running task per processor. Init also starts a single
 * long-running loop thread that runs timed functions from two sorted schedules, normal and low
 * priority. RunLoop, RunDelay and RemoveLoopWithTag only queue changes; the loop thread applies
 * them, starts due functions through Run and re-schedules each one by its return value.
 * RunWithQueue actions are run as wrapped Run actions and loop functions start, and keyed locks, a
 * per-key time throttle and a registry of StatusTask events waiting on shared child tasks complete
 * the helpers. Run uses the factory directly, so Init must have created it first.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace SuperBrowserCommonShared.Helpers
{
    public static class TaskHelpers
    {
        #region Var

        private static readonly string TAG = "TaskHelpers".SetTag();

        /// <summary>
        /// Set by the first Init in the primary process so the loop thread starts only once; later
        /// Init calls still rebuild the factory and the limit.
        /// </summary>
        private static bool sIsInit = false;

        /// <summary>
        /// Null until Init runs in the primary process; the Run overloads call it directly, while
        /// the Factory property falls back to Task.Factory.
        /// </summary>
        private static TaskFactory factory = null;

        /// <summary>
        /// Count of running loop entries at which the loop thread stops starting low-priority
        /// entries; RunLoopTasks treats values below 1 as 1.
        /// </summary>
        public static int lowPriorityTaskStartLimit = 0;

        /// <summary>
        /// Loop entries handed to Run and not yet finished, of both priorities; changed with
        /// Interlocked because workers decrement it.
        /// </summary>
        private static int loopTaskRunningCount = 0;

        /// <summary>
        /// Every change to the two schedules and the tag map is queued here and applied by
        /// RunLoopTasks at the top of each pass, so those unlocked collections are only touched by
        /// the loop thread.
        /// </summary>
        private static ConcurrentQueue<Action> LoopTaskAmendQueue = new ConcurrentQueue<Action>();

        /// <summary>
        /// Keys are due times in milliseconds from DateTime.Now ticks; SortedList keeps the
        /// earliest first, and GetSortListKey keeps keys unique.
        /// </summary>
        private static SortedList<long, LoopFunc> funcLoopList = new SortedList<long, LoopFunc>();

        private static SortedList<long, LoopFunc> funcLoopLowPriorityList = new SortedList<long, LoopFunc>();
        /// <summary>
        /// Latest entry registered under each non-blank tag, read by RemoveLoopWithTag; a new entry
        /// with the same tag replaces the older one here.
        /// </summary>
        private static Dictionary<string, LoopFunc> funcLoopTagDic = new Dictionary<string, LoopFunc>();

        /// <summary>
        /// Filled by RunWithQueue and drained by SafeAction wrappers and, one item at a time, by
        /// LoopFunc.Invoke; nothing else consumes it.
        /// </summary>
        private static ConcurrentQueue<Action> actionQueue = new ConcurrentQueue<Action>();
        #endregion

        #region Init

        public static void Init(bool iswebdriver)
        {
            if (ProcessHelpers.IsPrimaryProcess())
            {
                // Example: with 8 processors the scheduler runs up to 8 tasks at once and
                // low-priority loop entries start only while fewer than 7 loop entries are
                // running.
                var concurrentLevel = Environment.ProcessorCount;

                factory = new TaskFactory(new LimitedConcurrencyLevelTaskScheduler(concurrentLevel));
                lowPriorityTaskStartLimit = concurrentLevel - 1;

                // MAXPRODUCTIONPERFORMANCE removes the low-priority gate; otherwise SINGLECORE,
                // ignored when iswebdriver is true, lets low-priority entries start only when no
                // loop entry is running.
                if (STATIC.T("MAXPRODUCTIONPERFORMANCE"))
                {
                    lowPriorityTaskStartLimit = int.MaxValue;
                }
                else if ((!iswebdriver) && STATIC.T("SINGLECORE"))
                {
                    lowPriorityTaskStartLimit = 1;
                }

                if (!sIsInit)
                {
                    sIsInit = true;
                    // RunLong gives the endless loop its own LongRunning task instead of using the
                    // limited factory.
                    RunLong(RunLoopTasks);
                }
            }
        }
        #endregion

        #region RunLoop

        /// <summary>
        /// Wraps action so pending RunWithQueue items run first, each in its own try/catch, and
        /// then action runs; exceptions are logged rather than faulting the task. action is typed
        /// object and runs only if it is an Action.
        /// </summary>
        private static Action SafeAction(object action, bool checkCost)
        {
            return () =>
            {
                if (actionQueue != null)
                {
                    while (actionQueue.TryDequeue(out var t))
                    {
                        try
                        {
                            t();
                        }
                        catch (Exception ex)
                        {
                            ex.Log("actionQueue");
                        }
                    }
                }

                try
                {
                    (action as Action)?.Invoke();
                }
                catch (Exception ex1)
                {
                    ex1.Log();
                }
            };
        }

        /// <summary>
        /// Body of the single loop thread: each pass applies queued amendments, starts every due
        /// normal-priority entry, then due low-priority entries while the gate allows, and sleeps
        /// 10 ms. Entries run on the limited factory through Run, and their re-scheduling comes
        /// back through LoopTaskAmendQueue for a later pass.
        /// </summary>
        private static void RunLoopTasks()
        {
            while (true)
            {
                // Amendments run before the due check so entries added or removed since the last
                // pass count now; an exception in one is logged and the rest still run.
                while (LoopTaskAmendQueue.TryDequeue(out var amend))
                {
                    try
                    {
                        amend();
                    }
                    catch (Exception ex)
                    {
                        ex.Log();
                    }
                }

                // One timestamp serves both lists for the whole pass, so an entry that falls due
                // during the pass waits for the next one.
                var now = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;

                foreach (var list in new[] { funcLoopList, funcLoopLowPriorityList })
                {
                    var isLowPriority = list == funcLoopLowPriorityList;

                    while (list.Count > 0 && list.Keys[0] <= now)
                    {
                        // The gate counts running entries of both priorities. Example: limit 7
                        // with 7 entries running leaves due low-priority entries in the list until
                        // a later pass; normal-priority entries are never held back.
                        if (isLowPriority && loopTaskRunningCount >= Math.Max(1, lowPriorityTaskStartLimit))
                        {
                            break;
                        }

                        // GetLoopFunc removes entries as it checks them; null means every entry it
                        // saw was already expired and the list is now empty.
                        var loopfunc = GetLoopFunc(list, now);
                        if (loopfunc == null)
                        {
                            break;
                        }

                        // Incremented before Run so the gate sees the entry at once; the finally
                        // below decrements it whatever Invoke does.
                        Interlocked.Increment(ref loopTaskRunningCount);
                        Run(() =>
                        {
                            try
                            {
                                // A non-negative result is the delay in ms to the next run and
                                // negative drops the entry. The re-add is queued because this runs
                                // on a worker and the list is unlocked; its key is computed when
                                // the amendment runs, so the delay counts from then.
                                var sleep = loopfunc.Invoke();
                                if (sleep >= 0)
                                {
                                    LoopTaskAmendQueue.Enqueue(() => list.Add(GetSortListKey(list, sleep), loopfunc));
                                }
                            }
                            finally
                            {
                                Interlocked.Decrement(ref loopTaskRunningCount);
                            }
                        });
                    }
                }

                // Sets the scheduling granularity: an entry can start up to about 10 ms after its
                // due time.
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Queues a ready Action as is, or wraps a LoopFunc in an action that inserts it due at now
        /// plus its interval and records its tag; anything else is ignored. Nothing is inserted
        /// before the loop thread's next pass.
        /// </summary>
        private static void AddLoopFunc(object loopfunc)
        {
            Action action = loopfunc as Action;
            var func = loopfunc as LoopFunc;

            if (func != null)
            {
                action = () =>
                {
                    // The list chosen here is kept for the entry's life, since RunLoopTasks
                    // re-adds it to the same list.
                    var list = func.isLowPriority ? funcLoopLowPriorityList : funcLoopList;
                    list.Add(GetSortListKey(list, func.interval), func);

                    var tag = func.tag.SafeString();
                    if (!string.IsNullOrWhiteSpace(tag))
                    {
                        funcLoopTagDic[tag] = func;
                    }
                };
            }

            if (action != null)
            {
                LoopTaskAmendQueue.Enqueue(action);
            }
        }

        /// <summary>
        /// Due time is current ms plus interval, moved forward 1 ms at a time past keys already
        /// taken because SortedList rejects duplicates. Example: two entries added in the same
        /// millisecond T with interval 1000 get T+1000 and T+1001.
        /// </summary>
        static long GetSortListKey(SortedList<long, LoopFunc> list, int interval)
        {
            long key = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond + interval;

            while (list.ContainsKey(key))
            {
                key += 1;
            }

            return key;
        }

        /// <summary>
        /// Pops due entries from the front until one can run; an entry not yet due stays. Expired
        /// entries are dropped. An entry whose condition returns false is expired and dropped too,
        /// so it never runs again.
        /// </summary>
        static LoopFunc GetLoopFunc(SortedList<long, LoopFunc> list, long now)
        {
            LoopFunc ret = null;

            // count is lowered only for entries that were already expired; when it reaches 0 the
            // list has been emptied and null is returned.
            var count = list.Count;

            while (list.Count > 0 && list.Keys[0] <= now)
            {
                ret = list.First().Value;
                list.RemoveAt(0);

                if (ret.isExpired)
                {
                    count--;
                    if (count == 0)
                    {
                        return null;
                    }

                    continue;
                }

                if (ret.condition == null)
                {
                    break;
                }

                // The condition runs on the loop thread, once per due time, before the entry is
                // handed to a worker.
                if (ret.condition())
                {
                    break;
                }

                ret.SetExpired();
            }

            // If every due entry failed its condition or was expired, the last expired one is
            // returned, and its Invoke then returns -1.
            return ret;
        }

        /// <summary>
        /// Runs func repeatedly: the first run comes interval ms after the loop thread picks up the
        /// entry, and each return value sets the next delay, negative stopping it and 0 to 9
        /// becoming 10. Without a tag one comes from GetFuncTag; entries are low priority unless
        /// isLowPriority is false.
        /// </summary>
        public static void RunLoop(Func<int> func, int interval = 1000, string tag = "", bool isLowPriority = true)
        {
            if (string.IsNullOrWhiteSpace(tag))
            {
                tag = func.GetFuncTag();
            }

            AddLoopFunc(new LoopFunc(func, interval, null, tag, isLowPriority));
        }

        /// <summary>
        /// Like the overload above, with condition checked before each run; the first false expires
        /// the entry for good.
        /// </summary>
        public static void RunLoop(Func<int> func, Func<bool> condition, int interval = 1000, string tag = "", bool isLowPriority = true)
        {
            if (string.IsNullOrWhiteSpace(tag))
            {
                tag = func.GetFuncTag();
            }

            AddLoopFunc(new LoopFunc(func, interval, condition, tag, isLowPriority));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveLoopWithTag(string tag)
        {
            // Queued as an amendment so removal runs on the loop thread beside the lists and tag
            // map, with SafeAction logging any exception. A running entry finishes; if it asks to
            // run again, the re-added entry is dropped when due because it is expired.
            AddLoopFunc(SafeAction(new Action(() => RemoveLoopWithTag(tag, null)), true));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RemoveLoopWithTag(object tag, object taskid)
        {
            // With taskid null, whatever entry the tag map holds for the key is expired and
            // forgotten; a non-null taskid must equal that entry's taskID.
            var key = tag.SafeString();

            if (funcLoopTagDic.TryGetValue(key, out var loopfunc) && loopfunc != null)
            {
                if (taskid == null || Equals(loopfunc.taskID, taskid))
                {
                    loopfunc.SetExpired();
                    funcLoopTagDic.Remove(key);
                }
            }
        }

        /// <summary>
        /// One scheduled entry; the same object is taken out of and put back into its list on every
        /// cycle, and expiring it is final.
        /// </summary>
        class LoopFunc
        {
            static int taskindex = 1;

            /// <summary>
            /// Boxed value from a shared counter, distinct per entry, compared by value with Equals
            /// in RemoveLoopWithTag.
            /// </summary>
            public object taskID;
            public Func<int> func;

            public int interval;
            public Func<bool> condition;

            public object tag;
            public bool isLowPriority;
            public bool isExpired;

            public LoopFunc(Func<int> func, int interval, Func<bool> condition = null, string tag = "", bool isLowPriority = true)
            {
                taskID = Interlocked.Increment(ref taskindex);
                this.func = func;
                this.interval = interval;
                this.condition = condition;
                this.tag = tag;
                this.isLowPriority = isLowPriority;
            }

            /// <summary>
            /// Clears both delegates and sets the flag, so Invoke and GetLoopFunc treat the entry
            /// as dead and it no longer holds them.
            /// </summary>
            public void SetExpired()
            {
                func = null;
                condition = null;
                isExpired = true;
            }

            /// <summary>
            /// Returns the delay in ms to the next run, or -1 to stop, running at most one
            /// RunWithQueue item before func. An exception from that item or func is logged and
            /// expires the entry; sleep keeps its 1000 default, so the caller re-adds it and
            /// GetLoopFunc drops it when due.
            /// </summary>
            public int Invoke()
            {
                if (isExpired)
                {
                    return -1;
                }

                if (func == null)
                {
                    SetExpired();
                    return -1;
                }

                int sleep = 1000;

                try
                {
                    if (actionQueue.TryDequeue(out var safeact))
                    {
                        safeact();
                    }

                    sleep = func();
                    // Example: a func returning 0 runs again after 10 ms; -1 passes through
                    // unchanged and ends the loop.
                    if (sleep >= 0 && sleep < 10)
                    {
                        sleep = 10;
                    }
                }
                catch (Exception ex)
                {
                    ex.Log();
                    SetExpired();
                }
                return sleep;
            }
        }

        /// <summary>
        /// Starts queued tasks in FIFO order on thread-pool work items, with at most
        /// maxDegreeOfParallelism items draining the queue at once.
        /// </summary>
        public class LimitedConcurrencyLevelTaskScheduler : TaskScheduler
        {
            /// <summary>
            /// True only on threads currently draining this scheduler's queue; inline execution is
            /// allowed there and nowhere else.
            /// </summary>
            [ThreadStatic]
            private static bool _currentThreadIsProcessingItems;

            private readonly LinkedList<Task> _tasks = new LinkedList<Task>();

            private readonly int _maxDegreeOfParallelism;

            /// <summary>
            /// Drain work items queued or running, kept at or below _maxDegreeOfParallelism; read
            /// and changed only under the _tasks lock.
            /// </summary>
            private int _delegatesQueuedOrRunning = 0;

            public LimitedConcurrencyLevelTaskScheduler(int maxDegreeOfParallelism)
            {
                // A value below 1 becomes 1, so at least one drainer can always start.
                _maxDegreeOfParallelism = Math.Max(1, maxDegreeOfParallelism);
            }

            protected sealed override void QueueTask(Task task)
            {
                lock (_tasks)
                {
                    _tasks.AddLast(task);

                    // A new drain item is requested only below the cap; otherwise a running
                    // drainer picks the task up. Example: with a cap of 4 and 10 tasks queued at
                    // once, 4 drainers share the 10.
                    if (_delegatesQueuedOrRunning < _maxDegreeOfParallelism)
                    {
                        _delegatesQueuedOrRunning++;
                        NotifyThreadPoolOfPendingWork();
                    }
                }
            }

            private void NotifyThreadPoolOfPendingWork()
            {
                // Each work item takes the head task until the queue is empty; it decrements the
                // count under the same lock as the empty check, so a task queued after that check
                // finds room and starts a new drainer.
                ThreadPool.UnsafeQueueUserWorkItem(_ =>
                {
                    _currentThreadIsProcessingItems = true;

                    try
                    {
                        while (true)
                        {
                            Task next;

                            lock (_tasks)
                            {
                                if (_tasks.Count == 0)
                                {
                                    _delegatesQueuedOrRunning--;
                                    break;
                                }

                                next = _tasks.First.Value;
                                _tasks.RemoveFirst();
                            }

                            TryExecuteTask(next);
                        }
                    }
                    finally
                    {
                        _currentThreadIsProcessingItems = false;
                    }
                }, null);
            }

            /// <summary>
            /// Inlining is refused outside drain threads so it cannot exceed the cap; an already
            /// queued task must be taken out of the list first, or a drainer could run it as well.
            /// </summary>
            protected sealed override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
            {
                if (!_currentThreadIsProcessingItems)
                {
                    return false;
                }

                if (taskWasPreviouslyQueued && !TryDequeue(task))
                {
                    return false;
                }

                return TryExecuteTask(task);
            }

            protected sealed override bool TryDequeue(Task task)
            {
                lock (_tasks)
                {
                    return _tasks.Remove(task);
                }
            }

            public sealed override int MaximumConcurrencyLevel
            {
                get
                {
                    return _maxDegreeOfParallelism;
                }
            }

            /// <summary>
            /// Returns a copy taken under the lock so it can be enumerated while the list changes.
            /// </summary>
            protected sealed override IEnumerable<Task> GetScheduledTasks()
            {
                lock (_tasks)
                {
                    return _tasks.ToArray();
                }
            }
        }
        #endregion

        #region RunDelay

        /// <summary>
        /// One-shot timer on RunLoop: action runs once after delay ms as a low-priority entry, and
        /// the -1 return ends it. With a blank tag the tag comes from the wrapper lambda.
        /// </summary>
        public static void RunDelay(Action action, int delay = 1000, string tag = "")
        {
            RunLoop(() =>
            {
                action();
                return -1;
            }, delay, tag);
        }

        #endregion

        #region RunWithQueue

        /// <summary>
        /// The action runs on whatever worker next executes a SafeAction wrapper or
        /// LoopFunc.Invoke; until one does, it stays queued.
        /// </summary>
        public static void RunWithQueue(Action action)
        {
            actionQueue.Enqueue(action);
        }

        #endregion

        #region Task

        /// <summary>
        /// Task.Factory schedules on TaskScheduler.Current, so this reaches the default scheduler
        /// with the LongRunning hint only when called outside a task of a custom scheduler.
        /// </summary>
        public static Task RunLong(Action action)
        {
            return Task.Factory.StartNew(action, TaskCreationOptions.LongRunning);
        }
        public static Task RunLong(Action action, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(action, cancellationToken, TaskCreationOptions.LongRunning, TaskScheduler.Current);
        }

        /// <summary>
        /// These Action overloads wrap the action in SafeAction, so RunWithQueue items run first,
        /// exceptions are logged and the returned task completes normally.
        /// </summary>
        public static Task Run(Action action, bool checkCost)
        {
            return factory.StartNew(SafeAction(action, checkCost), TaskCreationOptions.None);
        }

        public static Task Run(Action action, TaskCreationOptions options = TaskCreationOptions.None)
        {
            return factory.StartNew(SafeAction(action, true), options);
        }

        public static Task Run(Action action, TaskCreationOptions options, bool checkCost = false)
        {
            return factory.StartNew(SafeAction(action, checkCost), options);
        }
        /// <summary>
        /// Func overloads are not wrapped: exceptions fault the returned task and RunWithQueue
        /// items are not drained.
        /// </summary>
        public static Task<TResult> Run<TResult>(Func<TResult> func, TaskCreationOptions options = TaskCreationOptions.None)
        {
            return factory.StartNew(func, options);
        }

        /// <summary>
        /// Passing TaskScheduler.Current overrides the factory's scheduler, so this runs on the
        /// caller's current scheduler, which is the limited one only when called from one of its
        /// tasks.
        /// </summary>
        public static Task Run(Action action, CancellationToken cancellationToken, TaskCreationOptions options = TaskCreationOptions.None)
        {
            return factory.StartNew(SafeAction(action, true), cancellationToken, options, TaskScheduler.Current);
        }

        /// <summary>
        /// Same scheduler rule as the overload above, without the SafeAction wrapper.
        /// </summary>
        public static Task<TResult> Run<TResult>(Func<TResult> func, CancellationToken cancellationToken, TaskCreationOptions options = TaskCreationOptions.None)
        {
            return factory.StartNew(func, cancellationToken, options, TaskScheduler.Current);
        }

        #endregion

        #region RunSync

        /// <summary>
        /// 退出中：由退出流程置位，长循环据此提前结束
        /// </summary>
        public static bool IsExitting { get; set; }

        /// <summary>
        /// 主进程用限并发的调度器，其它进程（未 Init）用默认的
        /// </summary>
        public static TaskFactory Factory
        {
            get
            {
                return factory ?? Task.Factory;
            }
        }

        /// <summary>
        /// 同一 tag 的任务依次执行（RunLonly），func 返回的任务完成后才轮到下一个
        /// </summary>
        public static Task RunSync(string tag, Func<Task> func = null)
        {
            return RunSync(tag, (state) => func?.Invoke(), null);
        }

        public static Task RunSync(string tag, Func<object, Task> func, object state)
        {
            // Each pending call holds a Factory worker while it waits for the tag's lock and then
            // for the task func returns; a null func just takes and releases the lock.
            return Factory.StartNew(() => RunLonly(tag, () => func(state)?.Wait()));
        }

        /// <summary>
        /// 在独立线程上执行
        /// </summary>
        public static Task<bool> RunInThread(string tag, Func<bool> func)
        {
            return Task.Factory.StartNew(func, TaskCreationOptions.LongRunning);
        }

        public static Task ExecuteAsync<T>(Action<T> action, T arg)
        {
            // Exceptions from action fault the returned task; nothing is logged here.
            return Factory.StartNew(() => action(arg));
        }

        #endregion

        #region AutoTryRun
        /// <summary>
        /// Calls func up to count times, returning true on the first success and sleeping sleep ms
        /// after each failure, the last included. Example: three failures with the defaults take
        /// about 3 s and return false; a count of 0 or less returns false without calling func.
        /// Exceptions from func propagate.
        /// </summary>
        public static bool AutoTryRun(Func<bool> func, int sleep = 1000, int count = 3)
        {
            while (count-- > 0)
            {
                if (func())
                {
                    return true;
                }
                Thread.Sleep(sleep);
            }
            return false;
        }

        #endregion

        #region RunLonly
        /// <summary>
        /// One lock object per key, created on first use and never removed.
        /// </summary>
        static readonly ConcurrentDictionary<string, object> lonlyMap = new ConcurrentDictionary<string, object>();

        public static void RunLonly(string key, Action action)
        {
            // Double-checked creation under a lock on the map, so concurrent first callers for a
            // key share one lock object.
            var tmp = lonlyMap.SafeGet(key);

            if (tmp == null)
            {
                lock (lonlyMap)
                {
                    if ((tmp = lonlyMap.SafeGet(key)) == null)
                    {
                        lonlyMap[key] = new object();
                    }
                }
            }

            // Monitor locks are re-entrant, so a nested RunLonly with the same key on the same
            // thread runs at once instead of blocking.
            lock (lonlyMap.SafeGet(key))
            {
                action();
            }
        }

        /// <summary>
        /// Runs through Run and SafeAction, so exceptions from action are logged rather than
        /// reaching the caller.
        /// </summary>
        public static void RunLonlyAsync(string key, Action action, TaskCreationOptions options = TaskCreationOptions.None)
        {
            Run(() => RunLonly(key, action), options);
        }

        public static StatusTask AddEvent(string eventName, Action action, List<object> tags = null)
        {
            return AddEvent(eventName, new Action<JObject>((obj) => { action(); }), tags);
        }

        /// <summary>
        /// Registry of all StatusTask objects, named events and the tag tasks they depend on alike;
        /// guarded by locking the list itself.
        /// </summary>
        static List<StatusTask> eventList = new List<StatusTask>();
        /// <summary>
        /// Reuses the first entry with this name that has no action yet, such as a placeholder from
        /// GetEvent or AddTag, so tags attached earlier stay; if every entry with the name has an
        /// action, a new one is added. Each tag then becomes a child that must be fired or removed
        /// before Wait returns.
        /// </summary>
        public static StatusTask AddEvent(string eventName, Action<JObject> action, List<object> tags = null)
        {
            StatusTask ret;
            lock (eventList)
            {
                ret = eventList.Where(_ => _.tag.Equals(eventName) && _.action == null).FirstOrDefault();
                if (ret == null)
                {
                    eventList.Add(ret = new StatusTask(eventName));
                }
                ret.action = action;
            }

            if (tags != null)
            {
                foreach (var tag in tags)
                {
                    ret.AddTag(tag);
                }
            }

            return ret;
        }

        public static void AddTag(string eventName, object tag)
        {
            // Creates the event first when no entry has this name.
            GetEvent(eventName).AddTag(tag);
        }


        public static void FireTag(string eventName, object tag = null, JObject data = null)
        {
            // Removes matching child tags without running their actions; tag null removes all of
            // them, and an unknown name yields an empty event on which this does nothing.
            GetEvent(eventName).FireTag(tag, data);
        }

        /// <summary>
        /// Returns the first entry with the name whatever its action, adding a placeholder without
        /// an action when none exists; AddEvent later adopts such a placeholder.
        /// </summary>
        public static StatusTask GetEvent(string eventName)
        {
            StatusTask ret;

            lock (eventList)
            {
                ret = eventList.FirstOrDefault(_ => _.tag.Equals(eventName));
                if (ret == null)
                {
                    eventList.Add(ret = new StatusTask(eventName));
                }
            }
            return ret;
        }

        static Dictionary<string, long> timeSpanLog = new Dictionary<string, long>();
        /// <summary>
        /// Throttles action per key, with timespan in DateTime ticks of 100 ns. The first call only
        /// records the key with time 0; the next runs at once because the gap from 0 is huge, and
        /// later ones only after timespan ticks since the last run. Example:
        /// TimeSpan.TicksPerSecond allows one run per second.
        /// </summary>
        public static void RunTimeSpan(string key, long timespan, Action action)
        {
            var lt = timeSpanLog;

            if (lt.ContainsKey(key))
            {
                if (timespan <= DateTime.Now.Ticks - lt[key])
                {
                    timeSpanLog[key] = DateTime.Now.Ticks;
                    action();
                }
            }
            else
            {
                lock (timeSpanLog)
                {
                    if ((lt = timeSpanLog).ContainsKey(key))
                    {
                        action();
                    }
                    else
                    {
                        timeSpanLog.Add(key, 0);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// A one-shot named event that is also the list of tasks it waits for. Children are shared
        /// objects from eventList, so firing or removing one detaches it from every parent, and a
        /// parent left with no children and no action is dropped from eventList.
        /// </summary>
        public class StatusTask : List<StatusTask>
        {
            internal string tag;
            internal Action<JObject> action;

            /// <summary>
            /// 0 while pending; only Fire sets it to 1.
            /// </summary>
            internal int status = 0;

            /// <summary>
            /// Set by the first Fire or by Remove; afterwards the task is no longer held as
            /// anyone's child.
            /// </summary>
            bool Expired = false;

            bool isInvoked = false;

            /// <summary>
            /// Maps a tag to its string key: a non-string sequence becomes ToJSON of its elements'
            /// keys, each mapped the same way, and anything else uses ToString.
            /// </summary>
            string ObjectToString(object obj)
            {
                var objtype = obj.GetType();
                if (objtype != typeof(string) && typeof(IEnumerable).IsAssignableFrom(objtype))
                {
                    return (obj as IEnumerable).OfType<object>().Select(ObjectToString).ToJSON();
                }
                return obj.ToString();
            }

            internal StatusTask(object tag)
            {
                this.tag = ObjectToString(tag.SafeString());
            }

            /// <summary>
            /// All FireDelay calls share the loop tag FireDelay, so the tag map holds only the
            /// latest of them.
            /// </summary>
            public void FireDelay(int delay, JObject data = null)
            {
                RunDelay(() => Fire(data), delay, "FireDelay");
            }

            /// <summary>
            /// Does nothing if a child already has the tag's key; otherwise reuses a global task
            /// with that key and no action, or registers a new one, and adds it as a child. Returns
            /// this for chaining.
            /// </summary>
            public StatusTask AddTag(object tag)
            {
                lock (eventList)
                {
                    if (this.Any(_ => _.tag.Equals(ObjectToString(tag))))
                    {
                        return this;
                    }

                    var tasktmp = eventList.FirstOrDefault(_ => _.tag.Equals(ObjectToString(tag)) && _.action == null);
                    if (tasktmp == null)
                    {
                        eventList.Add(tasktmp = new StatusTask(ObjectToString(tag)));
                    }

                    if (!this.Contains(tasktmp))
                    {
                        this.Add(tasktmp);
                    }
                }
                return this;
            }

            /// <summary>
            /// Polls every 1 ms until no child is at status 0, that is each has been fired or
            /// removed and so left this list; timeout is in ms and 0 waits without limit. Example:
            /// a tag still pending after a 500 ms timeout makes it throw TimeoutException naming
            /// this task, the unfinished children and the timeout.
            /// </summary>
            public void Wait(int timeout = 0)
            {
                var start = Environment.TickCount;
                while ((this.Any(_ => _.status == 0 && (_.tag == null || _.tag.Equals(ObjectToString(_.tag))))
                    && ((timeout == 0) || (Environment.TickCount - start < timeout))))
                {
                    Thread.Sleep(1);
                }

                if (this.Any(_ => _.status == 0 && (_.tag == null || _.tag.Equals(ObjectToString(_.tag)))))
                {
                    throw new TimeoutException("Wait Result Timeout:" + tag.SafeString() + this.WhereNot(_ => _.status == 1).Select(_ => _.tag.SafeString() + ":" + _.status).JoinNullOrWhiteSpace() + timeout);
                }
            }

            /// <summary>
            /// Runs on the limited factory. The first call, decided under lock(this), sets status
            /// 1, marks the task expired, starts action on another task and detaches this task from
            /// every parent; later calls only start action again, so the action runs once per Fire.
            /// </summary>
            public Task Fire(JObject data = null)
            {
                return Run(() =>
                {
                    if (Expired)
                    {
                        TaskHelpers.Run(() =>
                        {
                            if (action != null)
                            {
                                action(data);
                            }
                        });
                        return;
                    }

                    // Expired is checked again under the lock so two concurrent first Fires cannot
                    // both take the first-time path.
                    lock (this)
                    {
                        if (Expired)
                        {
                            TaskHelpers.Run(() =>
                            {
                                if (action != null)
                                {
                                    action(data);
                                }
                            });
                            return;
                        }

                        if (isInvoked)
                        {
                            throw new Exception("The event [" + tag + "] can only be triggered once");
                        }
                        status = 1;
                        isInvoked = true;
                        Expired = true;
                    }

                    TaskHelpers.Run(() =>
                    {
                        if (action != null)
                        {
                            action(data);
                        }
                    });

                    lock (eventList)
                    {
                        // Iterates a copy because parents left empty with no action are removed
                        // from eventList inside the loop.
                        var event_list = eventList.ToArray();

                        foreach (var cur_event in event_list)
                        {
                            if (cur_event.Remove(this) && cur_event.Count == 0 && cur_event.action == null)
                            {
                                eventList.Remove(cur_event);
                            }
                        }
                    }
                }, TaskCreationOptions.None);
            }

            /// <summary>
            /// Runs on the limited factory and removes matching children without running their
            /// actions or changing their status; tag null removes every child.
            /// </summary>
            public Task FireTag(object tag, JObject data = null)
            {
                return Run(() =>
                {
                    foreach (var task in this.ToArray())
                    {
                        if (tag == null || (task.tag != null && task.tag.Equals(ObjectToString(tag))))
                        {
                            task.Remove();
                        }
                    }
                }, TaskCreationOptions.None);
            }

            /// <summary>
            /// Marks the task expired without running its action, then detaches it from every
            /// parent as Fire does; a task already fired or removed returns at once.
            /// </summary>
            public void Remove()
            {
                lock (eventList)
                {
                    if (Expired)
                    {
                        return;
                    }

                    Expired = true;
                }

                lock (eventList)
                {
                    foreach (var cur_event in eventList.ToArray())
                    {
                        if (cur_event.Remove(this) && cur_event.Count == 0 && cur_event.action == null)
                        {
                            eventList.Remove(cur_event);
                        }
                    }
                }
            }
        }
    }
}
