/*
 * Wraps one Fleck WebSocket connection, together with per-browser fields, behind a weak reference.
 * Text goes out either directly through Send or through Post, which adds it to a single static
 * queue shared by every Client. The static constructor starts a background loop that drains that
 * queue in enqueue order and then sleeps 100 ms. As a result Post returns at once, and queued
 * messages reach their sockets with up to about 100 ms delay. Once the connection object is
 * collected, WS yields null and Send and Close do nothing.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Fleck;
using SuperBrowserShared;
using SuperBrowserCommonShared.Helpers;
using System.Runtime.CompilerServices;
using SuperBrowserShared.IPC;

namespace SuperBrowserShared.IPC
{
    public class Client
    {
        /// <summary>
        /// 安全起见，用弱引用保存这个对象，确保不会在无人引用的时候关闭本体连接
        /// </summary>
        private WeakReference<IWebSocketConnection> socket;
        /// <summary>
        /// 因为改变了调试模式下的通讯方式，这里要保存一个调试模式下的端口，这些是需要远程通讯的
        /// </summary>
        public int portRemote = 0;
        public string browserId;
        public int duplicate = 1;
        public string clientKey = null;
        public string tag = null;
        //在线程里发送消息

        private static ConcurrentQueue<Tuple<Client, string>> msgQueue = new ConcurrentQueue<Tuple<Client, string>>();

        static readonly Task task = null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Client(IWebSocketConnection socket)
        {
            this.socket = new WeakReference<IWebSocketConnection>(socket);
        }

        /// <summary>
        /// The connection, or null once it is gone.
        /// </summary>
        public IWebSocketConnection WS
        {
            get { return socket.TryGetTarget(out var ws) ? ws : null; }
        }

        /// <summary>
        /// 放入共用的发送队列，由发送线程按顺序发出
        /// </summary>
        internal void Post(string msg)
        {
            msgQueue.Enqueue(Tuple.Create(this, msg));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static Client()
        {
            // The loop never exits and runs for the life of the process.
            task = TaskHelpers.Run(() =>
            {
                while (true)
                {
                    while (msgQueue.Count > 0)
                    {
                        Tuple<Client, string> msg;
                        // The TryDequeue result is ignored. If the queue was emptied in between,
                        // msg stays null and the check below skips it.
                        msgQueue.TryDequeue(out msg);
                        if (msg != null)
                        {
                            msg.Item1.Send(msg.Item2);
                        }
                    }
                    Thread.Sleep(100);
                }
            }, TaskCreationOptions.None);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Close()
        {
            WS?.Close();
        }

        public bool IsAvailable
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Send(string msg)
        {
            // Sending happens inline on the calling thread, and it happens only if the weak
            // reference still resolves to a connection.
            WS?.Send(msg);
        }
    }
}
