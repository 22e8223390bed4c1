using SuperBrowserCommonShared.Native;
using SuperBrowserShared;
using SuperBrowserShared.RDP;

namespace WinSuperBrowserShared.RDP
{
    public class RDPControllerFactory : IRDPControllerFactory
    {
        /// <summary>
        /// Forwards to the static helper so callers can use the IRDPControllerFactory interface.
        /// </summary>
        public int CheckRDPAuthentication(RDPInfo info)
        {
            return RDPFormHelpers.CheckRDPAuthentication(info);
        }

        /// <summary>
        /// Returns null for every input, so callers must handle a missing controller.
        /// </summary>
        public IRDPController CreateRDPController(RDPInfo info)
        {
            return null;
        }
    }
}
