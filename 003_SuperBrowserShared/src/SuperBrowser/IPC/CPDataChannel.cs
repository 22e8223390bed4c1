using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.IPC;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using WinSuperBrowserShared.Forms;

namespace SuperBrowser.IPC
{
    /// <summary>
    /// 基于WinProcess的应用程序间的通知信道
    /// 一个独立的 Windows消息接收 形成- 接收线程
    /// </summary>
    public class CPDataChannel : WndProcFrom
    {
        static readonly string TAG = "IPC.CPDataChannel";

        static CPDataChannel sCurForm = null;
        static string sChannelId = null;
        static readonly object sLockObj = new object();
        static readonly Dictionary<string, string> sNameMap = new Dictionary<string, string>();
        static readonly Dictionary<string, ICoreIPCChanneObserver> sObserverMap = new Dictionary<string, ICoreIPCChanneObserver>();

        /// <summary>
        /// 这个值用来指示接收线程是否已经开启
        /// </summary>
        public static bool IsStart { get; private set; }

        CPDataChannel(string channelId)
        {
            this.Name = channelId;
        }

        protected override void DefWndProc(ref Message msg)
        {
            var recStr = IPCHelpers.MsgToString(msg);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            var old_visible = this.Visible;
            if (old_visible)
            {
                this.Visible = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only the current form stops the channel, checked under the lock that Stop holds while it lets a
            // form go: a form closed by Stop leaves a newer one (ReStart) alone.
            if (disposing)
            {
                lock (sLockObj)
                {
                    if (sCurForm == this)
                        CPDataChannel.Stop();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 当消息处理出现问题时，重新创建信道
        /// 但是注意，需要重新把所有观察者添加进去
        /// </summary>
        public static void ReStart()
        {
            Stop();
            Run();
        }

        /// <summary>
        /// 获取当前的消息通知信道ID【如果发生注册信道创建失败的话，那么将会导致返回null】
        /// </summary>
        public static string GetChannelId(int? processId = null)
        {
            lock (sLockObj)
            {
                // The ID is reported only while a channel form exists, so after Stop this returns
                // null even if a stale ID were still set.
                var channelId = null != sCurForm ? sChannelId : null;
                return (channelId);
            }
        }

        public static void Run()
        {
            lock (sLockObj)
            {
                // A new channel ID names the form; the thread hands it to sChannelId once the form
                // runs its message loop.
                sCurForm = new CPDataChannel(Guid.NewGuid().ToString("N"));

                var thread = new Thread(new ParameterizedThreadStart((channelId) =>
                {
                    lock (sLockObj)
                    {
                        // A Stop that came before this thread ran let its form go: the thread ends.
                        if (sCurForm?.Name != (string)channelId)
                        {
                            return;
                        }
                        // Show runs on the new thread, so the form's handle and message loop
                        // belong to that thread; BeginInvoke then sets the ID from its queue.
                        sCurForm.Show();
                        sCurForm.BeginInvoke(new MethodInvoker(() =>
                        {
                            // A Stop since the show let this form go; the ID stays cleared then.
                            if (sCurForm?.Name == (string)channelId)
                            {
                                sChannelId = (string)(channelId);
                                IsStart = true;
                            }
                        }));
                    }
                    Application.Run();
                }));
                // The name is read here while the lock is held; the thread body waits on the same
                // lock until Run returns.
                thread.Start(sCurForm.Name);
            }
        }

        /// <summary>
        /// 停止异步消息处理线程, 这时候，不能够再发送消息
        /// </summary>
        public static void Stop()
        {
            lock (sLockObj)
            {
                sChannelId = null;
                IsStart = false;
                if (sCurForm is CPDataChannel oldForm)
                {
                    // Closing and disposing must happen on the form's own thread, so they are
                    // queued; the static reference is cleared at once so new calls see no channel.
                    // A form that its thread has not shown yet has no handle: it is disposed here,
                    // once it is no longer the current one.
                    sCurForm = null;
                    if (oldForm.IsHandleCreated)
                    {
                        oldForm.BeginInvoke(new MethodInvoker(() =>
                        {
                            if (oldForm.Visible)
                            {
                                oldForm.Visible = false;
                            }
                            oldForm.Close();
                            oldForm.Dispose();
                            Application.ExitThread();
                        }));
                    }
                    else
                    {
                        oldForm.Dispose();
                    }
                }
            }
        }

        static IntPtr GetFormHandle()
        {
            lock (sLockObj)
            {
                var handle = new IntPtr(0);
                if (null != sCurForm)
                {
                    // Invoke blocks until the form's thread reads Handle while this thread still
                    // holds the lock, so that thread must not be waiting on sLockObj.
                    sCurForm.Invoke(new MethodInvoker(() =>
                    {
                        handle = sCurForm.Handle;
                    }));
                }
                return (handle);
            }
        }

        /// <summary>
        /// 将一个观察者与当前信道绑定(程序中的各个模块也应该绑定并且处理感兴趣的消息)
        /// 当绑定多个观察者时，他们应该做到对各自消息的感兴趣过滤
        /// </summary>
        public static void AddObserver(string tag, string name, ICoreIPCChanneObserver observer)
        {
            lock (sLockObj)
            {
                // A tag maps to a name, and a name maps to one observer; a second AddObserver with
                // the same tag or name replaces the earlier entry.
                sNameMap[tag] = name;
                sObserverMap[name] = observer;
            }
        }

        public static void RemoveObserver(string tag)
        {
            lock (sLockObj)
            {
                // Only the tag mapping is dropped; the observer stays in sObserverMap under its
                // name.
                sNameMap.Remove(tag);
            }
        }

        /// <summary>
        /// 发送一条异步进程间消息【请注意：这个方法对于异步方式来说，它不保证发送消息成功】
        /// 
        /// 应用程序间基本的消息通知方式，数据类型可以为: int IntPtr string 以及Bytes数组
        /// 其中bytes数组所能描述的数据量，不应该太长.如果有大体积数据发送的请求，请使用
        /// 基于SharedMemory的机制，这样速度快而且具有较好的容错机制
        /// </summary>
        /// <param name="action">消息动作</param>
        /// <param name="jsonData">json数据包，使用键值对的方式进行描述而不是使用JsonArray的方式.
        /// 否则可能会导致消息解析失败</param>
        /// <param name="processId">进程ID</param>
        /// <returns></returns>
        public static bool SendMsgSelf(string action, JObject jsonData = null, int? processId = null)
        {
            if (null != jsonData)
            {
                // The extra-method key is stripped from the caller's object, so this mutates
                // jsonData; the value is re-added from tagex on delivery.
                if (jsonData.ContainsKey(Launcher.LauncherConstant.EXTRA_METHOD_EX))
                {
                    jsonData.Remove(Launcher.LauncherConstant.EXTRA_METHOD_EX);
                }
            }
            var channelId = CPDataChannel.GetChannelId(processId);
            // Success means only that a task was queued for the "__id__" tag; delivery is not
            // confirmed.
            return (null != channelId
                && CPDataChannel.SendMsg("__" + channelId + "__", action, jsonData, Guid.NewGuid().ToString()) != null);
        }

        public static Task SendMsg(string tag, string action, JObject jsonData = null, string tagex = null)
        {
            // An anonymous object carries the arguments; NotifyNewMsg reads it through dynamic.
            return (Task.Factory.StartNew(new Action<object>((data) =>
            {
                CPDataChannel.NotifyNewMsg(data);
            }), new
            {
                tag,
                jsonData,
                action,
                tagex
            }));
        }

        /// <summary>
        /// 通知有新的消息到达
        /// </summary>
        static void NotifyNewMsg(dynamic data)
        {
            DataStream dataStream = null;
            ICoreIPCChanneObserver kObserver = null;
            // The observer is looked up under the lock but called outside it, so OnIPCMsg may call
            // AddObserver or SendMsg without deadlocking.
            lock (sLockObj)
            {
                var from = data.tag;
                if (sNameMap.ContainsKey(from))
                {
                    var name = sNameMap[from];
                    foreach (var kv in sObserverMap)
                    {
                        if (kv.Key == name)
                        {
                            kObserver = kv.Value;
                            break;
                        }
                    }
                }
            }
            var heads = new JObject()
            {
                ["Action"] = data.action,
            };
            if (null != data.jsonData)
            {
                foreach (var kv in (JObject)data.jsonData)
                {
                    // The explicit action argument wins over any "Action" key in jsonData.
                    if (kv.Key == "Action")
                    {
                        continue;
                    }
                    heads[kv.Key] = kv.Value;
                }
            }
            dataStream = new DataStream(heads.ToString(Formatting.None));
            if (null != data.tagex)
            {
                dataStream.SetHead(Launcher.LauncherConstant.EXTRA_METHOD_EX, data.tagex);
            }
            // With no observer registered for the tag the message is silently dropped.
            kObserver?.OnIPCMsg(data.tag, dataStream);
        }
    }
}
