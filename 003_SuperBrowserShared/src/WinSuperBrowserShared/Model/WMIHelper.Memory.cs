using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace WinSuperBrowserShared.Model
{
    public partial class WMIHelper
    {
        /// <summary>
        /// Field order and types must match the native MEMORYSTATUSEX layout, because the struct is
        /// passed by reference straight to kernel32.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct MEMORYSTATUSEX
        {
            public uint dwLength;
            public uint dwMemoryLoad;
            public ulong ullTotalPhys;
            public ulong ullAvailPhys;
            public ulong ullTotalPageFile;
            public ulong ullAvailPageFile;
            public ulong ullTotalVirtual;
            public ulong ullAvailVirtual;
            public ulong ullAvailExtendedVirtual;
        }

        [DllImport("kernel32.dll", EntryPoint = "GlobalMemoryStatusEx", SetLastError = true)]
        private static extern bool GlobalMemoryStatusExNative(ref MEMORYSTATUSEX lpBuffer);

        /// <summary>
        /// kernel32 on Windows; elsewhere (Mono) the same totals from /proc/meminfo (in kB).
        /// </summary>
        private static bool GlobalMemoryStatusEx(ref MEMORYSTATUSEX lpBuffer)
        {
            // Only Windows NT goes to kernel32. Every other platform reads /proc/meminfo.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                return GlobalMemoryStatusExNative(ref lpBuffer);
            // Each line looks like "MemTotal:  8000 kB". The first word after ':' is multiplied by
            // 1024 to give bytes, so 8000 becomes 8192000.
            var kb = File.ReadAllLines("/proc/meminfo").Select(l => l.Split(':'))
                .ToDictionary(p => p[0], p => ulong.Parse(p[1].Trim().Split(' ')[0]) * 1024);
            // Only total and available physical memory are filled here. Every other field keeps
            // what the caller passed in.
            lpBuffer.ullTotalPhys = kb["MemTotal"];
            lpBuffer.ullAvailPhys = kb["MemAvailable"];
            return true;
        }
    }
}
