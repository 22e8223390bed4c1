
/*
 * Plain settable record of one process: id, name, path, Base64 icon text, processor time, working
 * set and CPU use.
 */
namespace SuperBrowserShared.Model.EnvironmentCheck
{
	public class ProcessInfo
	{
		public int ProcessID { get; set; }

		public string ProcessName { get; set; }

		public double ProcessorTime { get; set; }

		public double WorkingSet { get; set; }

		public string ProcessPath { get; set; }

		public double CpuUsed { get; set; }

		public string IconBase64 { get; set; }
	}
}
