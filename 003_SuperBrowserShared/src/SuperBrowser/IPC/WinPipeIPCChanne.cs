/*
 * Implements the IPC channel interface over named pipes by forwarding every instance call to the
 * static NamedPipeChannel, so all instances share one channel and its observers, and IsStart
 * reports that shared state. Start runs the channel, Stop ends it and ReStart restarts it; SendMsg
 * returns the forwarded task and SendMsgSelf the forwarded result. IpcType is only stored on the
 * instance and is not passed to the channel.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.IPC;
using System.IO.Pipes;
using System.Threading.Tasks;

namespace SuperBrowser.IPC
{
    //统一的计算机IPC通道
    public class WinPipeIPCChanne : INativeCoreIPCChanne
    {
        public static readonly string TAG = "WinPipeIPCChanne";

        /// <summary>
        /// 是否启动
        /// </summary>
        public bool IsStart { get { return NamedPipeChannel.IsStart; } }

        /// <summary>
        /// IPC的类型
        /// </summary>
        public IpcTypeEnum IpcType { get; set; }



        /// <summary>
        /// 加入观察者
        /// </summary>
        /// <param name="name">观察者名称（唯一）</param>
        /// <param name="observer">观察者</param>
        public void AddObserver(string tag, string name, ICoreIPCChanneObserver observer)
        {
            // Registration goes into the shared static channel, not into this instance.
            NamedPipeChannel.AddObserver(tag, name, observer);
        }

        /// <summary>
        /// 获取通道的ID
        /// </summary>
        /// <returns>获取成功则返回ID，反之则是null</returns>
        public string GetChannelId()
        {
            return NamedPipeChannel.GetChannelId();
        }

        /// <summary>
        /// 移除观察者
        /// </summary>
        /// <param name="tag">观察者名称</param>
        public void RemoveObserver(string tag)
        {
            NamedPipeChannel.RemoveObserver(tag);
        }

        /// <summary>
        /// 重启IPC服务
        /// </summary>
        public void ReStart()
        {
            NamedPipeChannel.ReStart();
        }

        /// <summary>
        /// Has an empty body, so calling it has no effect.
        /// </summary>
        public static void CheckIsIpcDefaultPipe()
        {
        }

        public static bool IsIpcDefaultPipe(string[] args)
        {
            // Returns true for any arguments, null included, without reading them.
            return true;
        }

        public System.Threading.Tasks.Task SendMsg(string tag, string action, JObject jsonData, string tagex)
        {
            return NamedPipeChannel.SendMsg(tag, action, jsonData, tagex);
        }

      
        /// <summary>
        /// 向自身（或编号为 processId 的进程）发送消息
        /// </summary>
        public bool SendMsgSelf(string action, JObject jsonData, int? processId)
        {
            return NamedPipeChannel.SendMsgSelf(action, jsonData, processId);
        }

        /// <summary>
        /// 开始
        /// </summary>
        public void Start()
        {
            NamedPipeChannel.Run();
        }
        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
            NamedPipeChannel.Stop();
        }
    }
}
