using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Native
{
    /// <summary>
    /// 公共云盘助手接口 (implemented by WinSuperBrowserShared.Model.MelronexModel)
    /// </summary>
    public interface iMelronexHelper
    {
        /// <summary>
        /// Refresh and Stop name the instance by the same usname passed here.
        /// </summary>
        void Start(string usname, string showname, string rootPath, JObject permission);

        void Refresh(string usname);

        void Stop(string usname);
    }
}
