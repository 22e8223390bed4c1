/*
 * Groups Windows Forms RDP helpers: the choices for where remote sound is played, plus static
 * checks the RDP factory calls.
 */
using Newtonsoft.Json.Linq;
using SuperBrowserShared;
using SuperBrowserShared.RDP;
using RDPInfo = vps.RDPInfo;
using System.Management;
using System.Security.Principal;
using System.Windows.Forms;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;

namespace WinSuperBrowserShared
{
    public class RDPFormHelpers
    {
        /// <summary>
        /// The explicit values 0, 1 and 2 number the three sound choices.
        /// </summary>
        public enum RDPSounds
        {
            /// <summary>
            /// 在本地回放声音
            /// </summary>
            BringToThisComputer = 0,
            /// <summary>
            /// 在远程计算机回放声音
            /// </summary>
            LeaveAtRemoteComputer = 1,
            /// <summary>
            /// 不播放声音
            /// </summary>
            DoNotPlay = 2,
        }

        /// <summary>
        /// Returns 0 without reading info, so the factory's check yields 0 for every node.
        /// </summary>
        public static int CheckRDPAuthentication(RDPInfo info)
        {
            return 0;
        }

        private static bool IsWin10()
        {
            return true;
        }
    }
}
