using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace SuperBrowserShared
{
    /// <summary>
    /// Writes a dump of the process when it crashes. One dump is taken until resume is called.
    /// </summary>
    public static class CrashDumpHelper
    {
        private const uint MiniDumpNormal = 0;

        private static int taken;

        [DllImport("dbghelp.dll", SetLastError = true)]
        private static extern bool MiniDumpWriteDump(IntPtr hProcess, uint processId, SafeFileHandle hFile, uint dumpType, IntPtr exceptionParam, IntPtr userStreamParam, IntPtr callbackParam);

        /// <summary>
        /// Writes crash_&lt;time&gt;.dmp into the folder; where dbghelp.dll is missing (not Windows)
        /// the file holds the process id, time and stack as text.
        /// </summary>
        public static void Handle(string directory)
        {
            if (Interlocked.Exchange(ref taken, 1) == 1)
                return;
            Directory.CreateDirectory(directory);
            var process = Process.GetCurrentProcess();
            var file = Path.Combine(directory, "crash_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".dmp");
            using (var stream = new FileStream(file, FileMode.Create, FileAccess.ReadWrite))
            {
                try
                {
                    MiniDumpWriteDump(process.Handle, (uint)process.Id, stream.SafeFileHandle, MiniDumpNormal, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
                    return;
                }
                catch (DllNotFoundException)
                {
                }
                catch (EntryPointNotFoundException)
                {
                }
                using (var writer = new StreamWriter(stream))
                    writer.Write("process " + process.Id + " crashed at " + DateTime.Now.ToString("O") + Environment.NewLine + Environment.StackTrace);
            }
        }

        /// <summary>
        /// Lets the next crash be dumped again.
        /// </summary>
        public static void resume()
        {
            Interlocked.Exchange(ref taken, 0);
        }
    }
}
