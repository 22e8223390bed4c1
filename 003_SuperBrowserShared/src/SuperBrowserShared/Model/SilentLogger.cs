using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace SuperBrowserShared.Model
{
    public static class SilentLogger
    {
        public static void Trace(string tag, string msg)
        {
            // This goes only to Trace listeners; nothing is written unless one is attached.
            System.Diagnostics.Trace.WriteLine(tag + " " + msg);
        }

        public static void Debug(string tag, Exception ex)
        {
            // The exception's ToString includes its stack trace.
            System.Diagnostics.Trace.WriteLine(tag + " " + ex);
        }
    }
}
