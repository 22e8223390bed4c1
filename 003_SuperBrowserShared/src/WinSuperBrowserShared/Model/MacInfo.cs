/*
 * A plain data holder for machine resource figures: processor count, clock speed, total and
 * available memory, overall CPU use, the main disk, and two lists of process entries. Each
 * property reads and writes its own backing field, with no checks or derived values.
 */
using SuperBrowserShared.Model.EnvironmentCheck;
using System.Collections.Generic;

namespace WinSuperBrowserShared.Model
{
    public class MacInfo
    {
        int processorCount;
        long physicalMemory;
        long _memoryAvailable;
        uint clockSpeed;
        float totalCpuUsed;
        /// <summary>
        /// Both process lists start null, and callers must assign them before reading their items.
        /// </summary>
        List<ProcessInfo> _highMemoryProcessInfos;
        List<ProcessInfo> _highCpuProcessInfos;
        DiskInfo mainDiskInfo;
        public int ProcessorCount { get { return processorCount; } set { processorCount = value; } }
        public long PhysicalMemory { get { return physicalMemory; } set { physicalMemory = value; } }
        public long MemoryAvailable { get { return _memoryAvailable; } set { _memoryAvailable = value; } }
        public uint ClockSpeed { get { return clockSpeed; } set { clockSpeed = value; } }
        public float TotalCpuUsed { get { return totalCpuUsed; } set { totalCpuUsed = value; } }
        public List<ProcessInfo> HighMemoryProcessInfos { get { return _highMemoryProcessInfos; } set { _highMemoryProcessInfos = value; } }
        public List<ProcessInfo> HighCpuProcessInfos { get { return _highCpuProcessInfos; } set { _highCpuProcessInfos = value; } }
        public DiskInfo MainDiskInfo { get { return mainDiskInfo; } set { mainDiskInfo = value; } }
    }
}
