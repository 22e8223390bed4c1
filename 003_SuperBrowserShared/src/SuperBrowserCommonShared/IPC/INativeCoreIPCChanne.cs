using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace SuperBrowserCommonShared.IPC
{
    /// <summary>
    /// 宿主提供的 IPC 信道，CoreIPCChanne 的静态方法都转到这里
    /// </summary>
    public interface INativeCoreIPCChanne
    {
        bool IsStart { get; }
        string GetChannelId();
        void AddObserver(string tag, string name, ICoreIPCChanneObserver observer);
        void RemoveObserver(string tag);
        void Start();
        void Stop();
        void ReStart();
        /// <summary>
        /// Returns its result as a bool at once, while SendMsg below is asynchronous and can be
        /// awaited.
        /// </summary>
        bool SendMsgSelf(string action, JObject jsonData, int? processId);
        Task SendMsg(string tag, string action, JObject jsonData, string tagex);
    }
}
