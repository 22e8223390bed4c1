/*
 * Snapshot of processor count, clock speed, memory in bytes, CPU load and the WelvoZo figures,
 * plus two lists of processes with high memory and high CPU use.
 */
using System.Collections.Generic;

namespace SuperBrowserShared.Model.EnvironmentCheck
{
	public class SystemInfo
	{
		public int ProcessorCount { get; set; }

		public long PhysicalMemory { get; set; }

		public long MemoryAvailable { get; set; }

		public uint ClockSpeed { get; set; }

		public float TotalCpuUsed { get; set; }

		public double WelvoZoMemory { get; set; }

		public double WelvoZoCpu { get; set; }

		public List<ProcessInfo> HighMemoryProcessInfos { get; set; }

		public List<ProcessInfo> HighCpuProcessInfos { get; set; }
	}
}
