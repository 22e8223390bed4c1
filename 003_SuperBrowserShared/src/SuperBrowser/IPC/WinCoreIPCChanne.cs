using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.IPC;

namespace SuperBrowser.IPC
{
    //统一的计算机IPC通道（本进程内由 CPDataChannel 承载）
    public class WinCoreIPCChanne : INativeCoreIPCChanne
    {

        /// <summary>
        /// 是否启动
        /// </summary>
        public bool IsStart { get { return CPDataChannel.IsStart; } }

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
            CPDataChannel.AddObserver(tag, name, observer);
        }

        /// <summary>
        /// 获取通道的ID
        /// </summary>
        /// <returns>获取成功则返回ID，反之则是null</returns>
        public string GetChannelId()
        {
            return CPDataChannel.GetChannelId();
        }

        /// <summary>
        /// 移除观察者
        /// </summary>
        /// <param name="tag">观察者名称</param>
        public void RemoveObserver(string tag)
        {
            CPDataChannel.RemoveObserver(tag);
        }

        /// <summary>
        /// 重启IPC服务
        /// </summary>
        public void ReStart()
        {
            CPDataChannel.ReStart();
        }

        public System.Threading.Tasks.Task SendMsg(string tag, string action, JObject jsonData, string tagex)
        {
            return CPDataChannel.SendMsg(tag, action, jsonData, tagex);
        }

        /// <summary>
        /// 向自身发送消息
        /// </summary>
        /// <param name="action">行为</param>
        /// <param name="jsonData">数据</param>
        /// <param name="processId">目的进程的编号</param>
        public bool SendMsgSelf(string action, JObject jsonData, int? processId)
        {
            return CPDataChannel.SendMsgSelf(action, jsonData, processId);
        }

        /// <summary>
        /// 开始
        /// </summary>
        public void Start()
        {
            CPDataChannel.Run();
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
            CPDataChannel.Stop();
        }


    }

}
