using SuperBrowserShared.RDP;
using RDPInfo = vps.RDPInfo;

namespace SuperBrowserCommonShared.Native
{
    /// <summary>
    /// 远程桌面控制器工厂服务，由宿主通过 CommonNativeIMP.Init 注册
    /// </summary>
    public interface IRDPControllerFactory
    {
        /// <summary>
        /// Returns an int status, not a bool; its codes come from the registered implementation.
        /// </summary>
        int CheckRDPAuthentication(RDPInfo info);

        IRDPController CreateRDPController(RDPInfo info);
    }
}
