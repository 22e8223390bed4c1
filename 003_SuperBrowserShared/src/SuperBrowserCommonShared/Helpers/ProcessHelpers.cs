using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace SuperBrowserCommonShared.Helpers
{
    public static class ProcessHelpers
    {
        /// <summary>
        /// 主进程：命令行不带 --type=（内核子进程都带这个参数）
        /// </summary>
        public static bool IsPrimaryProcess()
        {
            // Checks this process's own arguments with a case-insensitive prefix match, so
            // --TYPE=renderer also counts.
            return !Environment.GetCommandLineArgs().Any(arg => arg.StartsWith("--type=", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// 所有进程的 进程ID -> 父进程ID：Windows 用进程快照，其它系统读 /proc
        /// </summary>
        public static Dictionary<int, int> GetParentProcessMap()
        {
            var map = new Dictionary<int, int>();
            // Win32NT covers every NT-based Windows; anything else is read from a Linux-style
            // /proc.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                // Flag 0x2 snapshots all processes; the process id argument of 0 is not used for
                // this flag.
                IntPtr snapshot = CreateToolhelp32Snapshot(TH32CS_SNAPPROCESS, 0);
                try
                {
                    // dwSize must hold the struct size before Process32First, or the walk fails.
                    var entry = new PROCESSENTRY32 { dwSize = (uint)Marshal.SizeOf(typeof(PROCESSENTRY32)) };
                    for (bool ok = Process32First(snapshot, ref entry); ok; ok = Process32Next(snapshot, ref entry))
                    {
                        // Indexer assignment, so a repeated id keeps the last parent seen instead
                        // of throwing.
                        map[(int)entry.th32ProcessID] = (int)entry.th32ParentProcessID;
                    }
                }
                finally
                {
                    // Released in finally so the snapshot handle is closed even if the walk
                    // throws.
                    CloseHandle(snapshot);
                }
                return map;
            }
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                // A process can exit between listing and reading; the catches below skip it.
                try
                {
                    // Only numeric entries under /proc are processes; entries such as self are
                    // skipped.
                    if (!int.TryParse(Path.GetFileName(dir), out int pid))
                    {
                        continue;
                    }
                    // stat: "pid (comm) state ppid ..."; comm may hold spaces, so read after the last ')'
                    string stat = File.ReadAllText(Path.Combine(dir, "stat"));
                    // "12 (a b) S 1 ..." gives the fields S and 1, so fields[1] is the parent id,
                    // 1; the +2 skips ") ".
                    string[] fields = stat.Substring(stat.LastIndexOf(')') + 2).Split(' ');
                    map[pid] = int.Parse(fields[1]);
                }
                catch (IOException)
                {
                    // 进程已退出
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
            return map;
        }

        private const uint TH32CS_SNAPPROCESS = 0x00000002;

        /// <summary>
        /// The layout matches the W entry points, and szExeFile is a fixed 260-character buffer, so
        /// field order and sizes must not change.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct PROCESSENTRY32
        {
            public uint dwSize;
            public uint cntUsage;
            public uint th32ProcessID;
            /// <summary>
            /// IntPtr keeps the struct size right in both 32-bit and 64-bit processes.
            /// </summary>
            public IntPtr th32DefaultHeapID;
            public uint th32ModuleID;
            public uint cntThreads;
            public uint th32ParentProcessID;
            public int pcPriClassBase;
            public uint dwFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szExeFile;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr CreateToolhelp32Snapshot(uint dwFlags, uint th32ProcessID);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, EntryPoint = "Process32FirstW")]
        private static extern bool Process32First(IntPtr hSnapshot, ref PROCESSENTRY32 lppe);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, EntryPoint = "Process32NextW")]
        private static extern bool Process32Next(IntPtr hSnapshot, ref PROCESSENTRY32 lppe);

        [DllImport("kernel32.dll")]
        private static extern bool CloseHandle(IntPtr hObject);
    }
}
