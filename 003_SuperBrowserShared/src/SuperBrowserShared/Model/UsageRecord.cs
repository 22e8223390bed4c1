using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace SuperBrowserShared.Model
{
    public static class UsageRecord
    {
        /// <summary>when the last browser was closed</summary>
        public static DateTime LastClose { get; set; } = DateTime.Now;
    }
}
