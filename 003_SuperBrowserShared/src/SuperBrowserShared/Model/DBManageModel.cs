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
    /// Permission checks before a profile's data is changed: every check passes.
    /// </summary>
    public static class DBManageModel
    {
        public static void Init()
        {
        }

        public static bool OperationModifyPermission(bool isClose, out string reason, string browserId = null, bool isOpen = false)
        {
            reason = null;
            return true;
        }

        public static bool OperationDbFileStream(bool isClose, out string reason, string browserId, bool isOpen)
        {
            reason = null;
            return true;
        }

        public static bool operationDbById(int type, string browserId, string errorInfo)
        {
            return true;
        }
    }
}
