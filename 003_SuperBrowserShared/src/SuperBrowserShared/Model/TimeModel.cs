/*
 * Holds static clock state: a list of NTP host names, a clock offset and a last-update stamp, all
 * set in the static constructor. Each of the three time properties returns 0, and Init and both
 * NTP update methods have empty bodies. After the static constructor runs, no shown method reads
 * or changes that state.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace SuperBrowserShared.Model
{
    public class TimeModel
    {
        private static readonly List<string> sNTPHostList;
        private static double LocalClockOffset;
        private static long sLastUpdateNTPTime;

        public static long SysTickSCount
        {
            get
            {
                // Returns 0 whatever the system uptime is.
                return 0L;
            }
        }

        public static long SysTickCount
        {
            get
            {
                return 0L;
            }
        }

        public static long CurTime
        {
            get
            {
                return 0L;
            }
        }

        private static void StartUpdateNTPTime(bool needUpadate)
        {
            
        }


        private static void UpdateNTPTime(bool needUpadate)
        {
            
        }

        public static void Init()
        {
        }


        static TimeModel()
        {
            // The host names are stored in this order.
            TimeModel.sNTPHostList = new List<string>
            {
                "windows.pool.ntp.org",
                "asia.pool.ntp.org",
                "time.windows.com",
                "cn.pool.ntp.org"
            };
            // The offset starts at 0.0 and the last-update stamp starts at 0.
            TimeModel.LocalClockOffset = 0.0;
            TimeModel.sLastUpdateNTPTime = 0L;
        }
    }
}
