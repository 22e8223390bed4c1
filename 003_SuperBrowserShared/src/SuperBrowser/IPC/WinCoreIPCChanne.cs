using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.IPC;

namespace SuperBrowser.IPC
{
    //统一的计算机IPC通道
    public class WinCoreIPCChanne : INativeCoreIPCChanne
    {

        /// <summary>
        /// 是否启动
        /// </summary>
        public bool IsStart { get { return true; } }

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
        }

        /// <summary>
        /// 获取通道的ID
        /// </summary>
        /// <returns>获取成功则返回ID，反之则是null</returns>
        public string GetChannelId()
        {
            // No channel ID is ever produced here, so callers always receive null and must handle
            // the "not obtained" case.
            return null;
        }

        /// <summary>
        /// 移除观察者
        /// </summary>
        /// <param name="tag">观察者名称</param>
        public void RemoveObserver(string tag)
        {
        }

        /// <summary>
        /// 重启IPC服务
        /// </summary>
        public void ReStart()
        {
        }

        /// <summary>
        /// Returns null rather than a Task, so a caller that awaits or continues on this result
        /// will throw NullReferenceException.
        /// </summary>
        public System.Threading.Tasks.Task SendMsg(string tag, string action, JObject jsonData, string tagex)
        {
            return null;
        }

        /// <summary>
        /// 向自身发送消息
        /// </summary>
        /// <param name="action">行为</param>
        /// <param name="jsonData">数据</param>
        /// <param name="processId">目的进程的编号</param>
        public bool SendMsgSelf(string action, JObject jsonData, int? processId)
        {

            // Always reports success without delivering anything, so a true result does not mean
            // the message arrived.
            return true;

        }

        /// <summary>
        /// 开始
        /// </summary>
        public void Start()
        {
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
        }


    }

}
