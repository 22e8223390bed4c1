using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using SuperBrowserCommonShared.Helpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace SuperBrowserShared.Model
{
    /// <summary>
    /// The local exchange node that child browsers connect back to (not started here: no node port).
    /// </summary>
    public static class ExchangeManageModel
    {
        public static int nodePort;
        public static ManualResetEvent termEvent = new ManualResetEvent(false);
        public static IntPtr Handle = IntPtr.Zero;
        public static bool aQP;

        public static bool ExchangeIsMaxProcess(out string reason, string pid)
        {
            reason = null;
            return true;
        }

        public static void ExchangeClose(int exitedState)
        {
        }
    }
}
