/*
 * Implements the RDP controller factory by passing the authentication check to RDPFormHelpers and
 * wrapping each RDPInfo in a new RDPController.
 */
using SuperBrowserCommonShared.Native;
using SuperBrowserShared;
using SuperBrowserShared.RDP;
using RDPInfo = vps.RDPInfo;

namespace WinSuperBrowserShared.RDP
{
    public class RDPControllerFactory : IRDPControllerFactory
    {
        public int CheckRDPAuthentication(RDPInfo info)
        {
            // The helper's result is returned unchanged.
            return RDPFormHelpers.CheckRDPAuthentication(info);
        }

        /// <summary>
        /// A controller for the node's session; Start runs RemoteDesktopLauncher.exe.
        /// </summary>
        public IRDPController CreateRDPController(RDPInfo info)
        {
            return new RDPController(info);
        }
    }
}
