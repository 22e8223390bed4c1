/*
 * Collects CPU and memory figures on a background thread, grades them as passed or having issues,
 * and turns them into a JSON environment-check result. Start launches RunCheck, which stamps the
 * time, fills the shared systemInfo field and sets checkStatus from the CPU total. GetCheckResult
 * reads that same systemInfo, so callers wait until the status shows Passed, HasIssues or
 * Optimized. StartOptimize sets Optimizing at once, then replaces systemInfo and the status on its
 * own thread when JobPublic.OptimizeSystem returns.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Security.Principal;
using System.Threading;

namespace SuperBrowserShared.Model.EnvironmentCheck
{
    public class CheckSystemInfoModel : ICheck
    {
        /// <summary>
        /// Thread of the latest Start call; each call replaces it with a fresh one.
        /// </summary>
        private Thread thread;
        private SystemInfo systemInfo;
        private CheckStatus checkStatus;

        private static CheckSystemInfoModel instance;
        /// <summary>
        /// Static lock held by RunCheck, so checks started by repeated Start calls run one at a
        /// time.
        /// </summary>
        private static object loc = new object();

        /// <summary>
        /// Milliseconds since the Unix epoch (UTC) at which the last RunCheck began.
        /// </summary>
        private long timeStamp;

        /// <summary>
        /// Creates the instance on the first call and returns that same object on later calls; the
        /// constructor is private, so this is the only way in.
        /// </summary>
        public static CheckSystemInfoModel Instance()
        {
            if (CheckSystemInfoModel.instance == null)
            {
                CheckSystemInfoModel.instance = new CheckSystemInfoModel();
            }
            return CheckSystemInfoModel.instance;
        }


        private CheckSystemInfoModel()
        {
        }



        public void Start()
        {
            // A background thread does not keep the process alive at exit.
            thread = new Thread(RunCheck) { IsBackground = true };
            thread.Start();

        }

        public void Stop()
        {
        }

        public CheckStatus GetCheckStatus()
        {
            return checkStatus;
        }

        public long GetTimeStamp()
        {
            return timeStamp;
        }

        public JObject GetCheckResult()
        {
            JObject jObject = new JObject();


            jObject.Add("key", "cpu_memory");

            jObject.Add("processor_count", this.systemInfo.ProcessorCount);
            // Bytes divided by 2^30 gives GiB, rounded to two places: 17179869184 gives 16.0.
            jObject.Add("physical_memory", Math.Round(this.systemInfo.PhysicalMemory / 1073741824.0, 2));
            jObject.Add("memory_available", Math.Round(this.systemInfo.MemoryAvailable / 1073741824.0, 2));
            jObject.Add("zini_memory", this.systemInfo.WelvoZoMemory);
            // Used memory in GiB plus the WelvoZoMemory figure, built from the rounded values:
            // 16.0 physical, 4.0 available and 1.5 gives 13.5.
            jObject.Add("total_memory", (Math.Round(this.systemInfo.PhysicalMemory / 1073741824.0, 2) - Math.Round(this.systemInfo.MemoryAvailable / 1073741824.0, 2)) + this.systemInfo.WelvoZoMemory);
            // Evaluated live on each call rather than taken from systemInfo.
            jObject.Add("is_administrator", new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator));

            jObject.Add("clock_speed", this.systemInfo.ClockSpeed);
            jObject.Add("total_cpu_used", this.systemInfo.TotalCpuUsed);
            jObject.Add("zini_cpu", this.systemInfo.WelvoZoCpu);
            // The same sum that RunCheck compares with 80.
            jObject.Add("totle_cup", this.systemInfo.TotalCpuUsed + this.systemInfo.WelvoZoCpu);


            var highMemoryProcesses = new JArray();
            foreach (var processInfo in this.systemInfo.HighMemoryProcessInfos)
            {
                var t = new JObject();
                t.Add("process_id", processInfo.ProcessID);
                t.Add("process_name", processInfo.ProcessName);
                // Bytes divided by 1048576 gives MB: 52428800 gives 50.
                t.Add("working_set(M)", Math.Round(processInfo.WorkingSet / (1024 * 1024), 2));
                t.Add("process_path", processInfo.ProcessPath);
                t.Add("process_icon", processInfo.IconBase64);
                highMemoryProcesses.Add(t);
            }
            jObject.Add("high_memory_process", highMemoryProcesses);

            var highCpuProcesses = new JArray();
            foreach (var processInfo in this.systemInfo.HighCpuProcessInfos)
            {
                var t = new JObject();
                t.Add("process_id", processInfo.ProcessID);
                t.Add("process_name", processInfo.ProcessName);
                t.Add("processor_time", Math.Round(processInfo.ProcessorTime, 2));
                t.Add("cpu_used", processInfo.CpuUsed);
                t.Add("process_path", processInfo.ProcessPath);
                t.Add("process_icon", processInfo.IconBase64);
                highCpuProcesses.Add(t);
            }
            jObject.Add("high_cpu_process", highCpuProcesses);

            // The figures go under info, with tag and check_key beside it at the top level.
            JObject info = new JObject();
            info.Add("info", jObject);


            info.Add("tag", "environment_check");
            info.Add("check_key", "cpu_memory");
            return info;

        }

        public void StartOptimize(JObject data)
        {
            // Set before the thread starts, so a poll right after this call already sees
            // Optimizing.
            this.checkStatus = CheckStatus.Optimizing;

            new Thread(() =>
            {
                this.systemInfo = JobPublic.OptimizeSystem();
                this.checkStatus = CheckStatus.Optimized;
            }) { IsBackground = true }.Start();
        }

        private void RunCheck()
        {
            lock (CheckSystemInfoModel.loc)
            {
                this.timeStamp = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
                this.systemInfo = JobPublic.GetSystemInfo();
                // With client usage hidden, the WelvoZo figures are zeroed, so they drop out of
                // both the grade and every reported total.
                if (!JobSet.IsShowClientUsage())
                {
                    this.systemInfo.WelvoZoCpu = 0.0;
                    this.systemInfo.WelvoZoMemory = 0.0;
                }
                // The threshold is strict: 70 plus 15 gives 85 and HasIssues, while 60 plus 20
                // gives 80 and Passed.
                if (this.systemInfo.TotalCpuUsed + this.systemInfo.WelvoZoCpu > 80f)
                {
                    this.checkStatus = CheckStatus.HasIssues;
                }
                else
                {
                    this.checkStatus = CheckStatus.Passed;
                }
            }
        }
    }
}
