using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;

namespace SuperBrowserShared.Model
{
    /// <summary>
    /// The management server's request queue. The code names no address for it, so a
    /// request is not sent (false).
    /// </summary>
    public class MgmtCenter
    {
        private static readonly MgmtCenter sInstance = new MgmtCenter();

        public static MgmtCenter GetInstance()
        {
            return sInstance;
        }

        public bool QueueRequest(SuperBrowserCommonShared.Network.CommonRequest request, bool now)
        {
            return false;
        }
    }
}
