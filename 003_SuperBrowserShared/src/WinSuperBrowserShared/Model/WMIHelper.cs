/*
 * Collects hardware, OS, network and process details about the local machine, mostly through WMI
 * (System.Management). Memory totals come from GlobalMemoryStatusEx, the CPU name from the
 * registry, and drives and IPv4 addresses from the .NET drive and network APIs. Each public query
 * passes its work to CallFunWithTimeOut, which runs it on a pool task, waits up to 10 s and
 * otherwise hands back a fallback chosen by that method; for the list and dictionary methods that
 * fallback is null. Many WMI delegates also catch their own exceptions, log all but one HResult
 * and set isWMISatus to false. The class is a lazily created singleton reached through Instance,
 * and the process methods ask MainWindow.instance.GetRunId which processes to keep.
 */
using System;
using System.Management;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using System.Threading;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

using System.Linq;
using System.Management.Instrumentation;
using SuperBrowserShared.Model.EnvironmentCheck;
using SuperBrowserShared.Model;
using System.Windows;

namespace WinSuperBrowserShared.Model
{
    public partial class WMIHelper
    {
        /// <summary>
        /// Log tag passed to every Util.LogUtils call in this class.
        /// </summary>
        private static readonly String TAG = "class：WINSuperBrower.Model.WMIHelper";
        private static WMIHelper wMIHelper;
        private static object lockobject = new object();

        /// <summary>
        /// Lazily creates the single instance with double-checked locking, so concurrent first
        /// calls still build only one WMIHelper.
        /// </summary>
        public static WMIHelper Instance
        {
            get
            {
                if (wMIHelper == null)
                {
                    lock (lockobject)
                    {
                        // Second null check inside the lock stops a thread that waited on the lock
                        // from replacing an instance another thread has just created.
                        if (wMIHelper == null)
                            wMIHelper = new WMIHelper();
                    }
                }
                return wMIHelper;
            }
        }

        /// <summary>
        /// Private so that instances can only come from Instance.
        /// </summary>
        private WMIHelper()
        {

        }
        private bool _isWMISatus = true;
        private int coreCount;
        private long PhysicalMemory;
        private long MemoryAvailable;
        /// <summary>
        /// Read by vm; the WMI memory query runs only while this is null or empty.
        /// </summary>
        private string _memory;
        /// <summary>
        /// Assigned false on the failure paths of the queries, and the setter stores that value in
        /// _isWMISatus.
        /// </summary>
        private bool isWMISatus
        {
            get
            {
                return true;
            }
            set
            {
                _isWMISatus = value;
            }
        }

        /// <summary>
        /// Always 0, so each Thread.Sleep(waittime) in the queries only gives up the rest of the
        /// thread's time slice.
        /// </summary>
        private int waittime
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Runs action and returns its result, or defValue when it fails or takes over 10 s (a WMI
        /// query can hang; Mono has no WMI), so each fallback must be a usable value for callers.
        /// </summary>
        private T CallFunWithTimeOut<T>(Func<T> action, T defValue)
        {
            try
            {
                var task = Task.Run(action);
                // On timeout the task is not cancelled and keeps running in the background; only
                // the caller stops waiting. If the task faults, Wait throws an AggregateException,
                // which is handled by the catch below.
                return task.Wait(10000) ? task.Result : defValue;
            }
            catch (Exception ex)
            {
                Util.LogUtils.w(TAG, ex);
                isWMISatus = false;
                return defValue;
            }
        }
        /// <summary>
        /// Overload for work with no result: the action is wrapped to return null, so a caller
        /// cannot tell whether it finished, timed out or failed.
        /// </summary>
        private void CallFunWithTimeOut(Action action)
        {
            CallFunWithTimeOut<object>(() => { action(); return null; }, null);
        }
        /// <summary>
        /// Returns MaxClockSpeed from the first Win32_Processor instance, the same 3000 when there
        /// are no instances, and 3000 from the fallback on timeout or error.
        /// </summary>
        public uint GetMaxClockSpeed()
        {
            return CallFunWithTimeOut<uint>(delegate ()
            {
                uint maxSpeed = 3000;//默认为3000
                Util.LogUtils.v(TAG, "GetMaxClockSpeed");
                Thread.Sleep(waittime);

                ManagementClass mc = new ManagementClass("Win32_Processor");
                ManagementObjectCollection moc = mc.GetInstances();

                foreach (ManagementObject mo in moc)
                {
                    // A null property value throws here; there is no local catch, so the exception
                    // reaches CallFunWithTimeOut and the caller gets 3000.
                    maxSpeed = uint.Parse(mo.Properties["MaxClockSpeed"].Value.ToString());
                    break;
                }
                return maxSpeed;
            }, 3000);

        }

        public int GetProcessorCount()
        {
            // Environment.ProcessorCount is returned only on timeout or exception; a successful
            // query with a null property yields vj's 0 instead.
            return CallFunWithTimeOut<int>(vj, Environment.ProcessorCount);
        }
        int vj()
        {
            int processorCount = 0; //默认为0
            ManagementClass mc = new ManagementClass("Win32_Processor");
            Util.LogUtils.v(TAG, "GetProcessorCount");
            Thread.Sleep(waittime);
            ManagementObjectCollection moc = mc.GetInstances();
            // Only the first processor instance is read because of the unconditional break, so on
            // a machine with several processor instances the result is that one instance's
            // NumberOfLogicalProcessors.
            foreach (ManagementObject mo in moc)
            {
                if (null != mo["NumberOfLogicalProcessors"])
                    processorCount = int.Parse(mo["NumberOfLogicalProcessors"].ToString()); //获得系统支持的最大线程数
                break;
            }
            return processorCount;
        }

        public long GetPhysicalMemory()
        {
            return CallFunWithTimeOut<long>(vk, 1024);
        }

        /// <summary>
        /// Total physical memory in MB; 1024 is kept if GlobalMemoryStatusEx fails.
        /// </summary>
        long vk()
        {
            long phymemory = 1024;
            uint bytesPerKb = 1024;
            MEMORYSTATUSEX _MEMORYSTATUSEX = new MEMORYSTATUSEX();
            // dwLength must hold the structure size before the call, as the Win32 API requires.
            _MEMORYSTATUSEX.dwLength = (uint)Marshal.SizeOf(_MEMORYSTATUSEX);
            Util.LogUtils.v(TAG, "GetPhysicalMemory");
            Thread.Sleep(waittime);
            if (GlobalMemoryStatusEx(ref _MEMORYSTATUSEX))
            {
                // Bytes divided twice by 1024 gives MB with truncation, e.g. 17179869184 bytes
                // becomes 16384.
                phymemory = (long)_MEMORYSTATUSEX.ullTotalPhys / bytesPerKb / bytesPerKb;
            }
            return phymemory;
        }

        /// <summary>
        /// Same conversion as vk but on ullAvailPhys, giving currently available physical memory in
        /// MB, with 1024 when the API call fails.
        /// </summary>
        long vl()
        {
            long phymemory_avail = 1024;
            uint bytesPerKb = 1024;
            MEMORYSTATUSEX _MEMORYSTATUSEX = new MEMORYSTATUSEX();
            _MEMORYSTATUSEX.dwLength = (uint)Marshal.SizeOf(_MEMORYSTATUSEX);
            Thread.Sleep(waittime);
            Util.LogUtils.v(TAG, "GetMemoryAvailable");

            if (GlobalMemoryStatusEx(ref _MEMORYSTATUSEX))
            {
                phymemory_avail = (long)_MEMORYSTATUSEX.ullAvailPhys / bytesPerKb / bytesPerKb;
            }
            return phymemory_avail;
        }

        public long GetMemoryAvailable()
        {
            return CallFunWithTimeOut<long>(vl, 1024L);
        }
        /// <summary>
        /// Lists fixed drives only; removable, network and optical drives fall to the switch's
        /// missing default. On timeout or error the result is null, not an empty list.
        /// </summary>
        public List<SuperBrowserShared.Model.EnvironmentCheck.DiskInfo> GetLogicalDrives()
        {
            return CallFunWithTimeOut(delegate ()
            {
                List<SuperBrowserShared.Model.EnvironmentCheck.DiskInfo> logicalDrives = new List<SuperBrowserShared.Model.EnvironmentCheck.DiskInfo>();
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    switch (drive.DriveType)
                    {
                        case DriveType.Fixed:
                            {
                                SuperBrowserShared.Model.EnvironmentCheck.DiskInfo diskInfo = new SuperBrowserShared.Model.EnvironmentCheck.DiskInfo();
                                diskInfo.DiskPath = drive.Name;
                                // 1073741824 is 1024^3, so integer division gives whole GB rounded
                                // down, e.g. 500107862016 bytes becomes 465.
                                diskInfo.DiskSize = (drive.TotalSize / 1073741824);
                                diskInfo.DiskFreeSpace = (drive.AvailableFreeSpace / 1073741824);
                                logicalDrives.Add(diskInfo);
                            }
                            break;
                    }

                }
                return logicalDrives;
            }, default);
        }
        /// <summary>
        /// Builds the same fixed-drive list as the parameterless overload, using the three-argument
        /// DiskInfo constructor; DriverID is not consulted.
        /// </summary>
        public List<SuperBrowserShared.Model.EnvironmentCheck.DiskInfo> GetLogicalDrives(char DriverID)
        {
            return CallFunWithTimeOut(delegate ()
            {
                List<SuperBrowserShared.Model.EnvironmentCheck.DiskInfo> logicalDrives = new List<SuperBrowserShared.Model.EnvironmentCheck.DiskInfo>();
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    switch (drive.DriveType)
                    {
                        case DriveType.Fixed:
                            {
                                logicalDrives.Add(new SuperBrowserShared.Model.EnvironmentCheck.DiskInfo(drive.Name, drive.TotalSize / 1073741824, drive.AvailableFreeSpace / 1073741824));
                            }
                            break;
                    }


                }
                return logicalDrives;
            }, default);

        }
        /// <summary>
        /// 获取本机IP地址
        /// </summary>
        public List<IpInfo> GetIpInfo()
        {
            // Collects IPv4 unicast addresses per adapter, with the adapter name in Info; null on
            // timeout or error.
            return CallFunWithTimeOut(delegate ()
            {
                NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
                List<IpInfo> ips = new List<IpInfo>();
                foreach (var adapter in nics)
                {
                    // The limit is checked per adapter, so every address of the current adapter is
                    // still added; once the list holds 13 or more entries no further adapters are
                    // read.
                    if (ips.Count > 12)
                    {
                        break;
                    }
                    var addr = adapter.GetIPProperties().UnicastAddresses;
                    if (addr == null)
                    {
                        continue;
                    }
                    foreach (var unicast in addr)
                    {
                        // InterNetwork keeps only IPv4 addresses, which have an IPv4Mask to store.
                        if (unicast.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            var ipInfo = new IpInfo();
                            ipInfo.Ip = unicast.Address;
                            ipInfo.Mask = unicast.IPv4Mask;
                            ipInfo.Info = adapter.Name;
                            ips.Add(ipInfo);
                        }
                    }
                }
                return ips;
            }, default);
        }

        public string GetMemorySize()
        {
            // Exceptions are caught inside vm, which then returns "0.0GB"; String.Empty only comes
            // back when the query times out.
            return CallFunWithTimeOut(vm, String.Empty);
        }

        string vm()
        {
            string memory = "0.0GB";
            Thread.Sleep(waittime);
            Util.LogUtils.v(TAG, "GetMemorySize");

            // A non-empty cached value skips the WMI query, but memory keeps its "0.0GB" default
            // in that branch.
            var memory1 = _memory;
            if (string.IsNullOrEmpty(memory1))
            {
                ManagementClass mc = null;
                ManagementObjectSearcher mos = null;
                mc = new ManagementClass("Win32_PhysicalMemory");
                mos = new ManagementObjectSearcher("Select * from Win32_PhysicalMemory");
                try
                {
                    int slotCount = 0;
                    ManagementObjectCollection moc = mc.GetInstances();
                    long memoryMaxValue = 0;
                    foreach (ManagementObject mo in moc)
                    {
                        // The first module's Capacity seeds the total; each later module, and also
                        // the first one, adds its Capacity when it reports a SerialNumber.
                        if (memoryMaxValue == 0)
                            memoryMaxValue = long.Parse(mo["Capacity"].ToString());

                        if (null != mo["SerialNumber"])
                        {
                            slotCount++;
                            memoryMaxValue += long.Parse(mo["Capacity"].ToString());
                        }
                    }
                    // Totals under 1 GiB but non-zero are multiplied by 1024, e.g. 524288 becomes
                    // 536870912, before the GB conversion below.
                    if (memoryMaxValue < 1024 * 1024 * 1024 && memoryMaxValue != 0)
                    {
                        memoryMaxValue = memoryMaxValue * 1024;
                    }

                    if (null != mos.Get())
                        mos.Dispose();
                    // Formats the total in GB with two decimals, followed by the number of
                    // Win32_PhysicalMemory instances and the number of them that had a
                    // SerialNumber.
                    memory = string.Format("{0:N2}GB {1}槽 插{2}槽", memoryMaxValue / 1.0 / 1024.0 / 1024.0 / 1024.0, moc.Count, slotCount);
                }
                catch (Exception ex)
                {

                    // Every exception except this one HResult is logged; failure is recorded in
                    // isWMISatus either way.
                    if (ex.HResult != -2147217396)
                        Util.LogUtils.w(TAG, ex);

                    isWMISatus = false;
                }
            }
            return memory;
        }


        /// <summary>
        /// Returns InstallDate of the first Win32_OperatingSystem instance as the raw WMI datetime
        /// string, without parsing, or String.Empty when none is found or the query fails.
        /// </summary>
        public string GetSysInstallDate()
        {
            return CallFunWithTimeOut(delegate ()
            {
                ManagementClass mc = null;
                try
                {
                    Util.LogUtils.v(TAG, "GetSysInstallDate");
                    Thread.Sleep(waittime);

                    mc = new ManagementClass("Win32_OperatingSystem");
                    ManagementObjectCollection moc = mc.GetInstances();
                    foreach (ManagementObject mo in moc)
                    {
                        if (null != mo["InstallDate"])
                            return mo["InstallDate"].ToString();
                    }
                }
                catch (Exception ex)
                {
                    if (ex.HResult != -2147217396)
                        Util.LogUtils.w(TAG, ex);

                    isWMISatus = false;
                }
                return String.Empty;
            }, String.Empty);
        }


        /// <summary>
        /// Returns the first non-null Win32_BIOS SerialNumber, or String.Empty when none exists,
        /// the query fails or it times out.
        /// </summary>
        public string GetSerialNumber()
        {
            return CallFunWithTimeOut(delegate ()
            {
                ManagementClass mc = null;
                try
                {
                    string serialNumber = string.Empty;
                    Util.LogUtils.v(TAG, "GetSerialNumber");
                    Thread.Sleep(waittime);
                    mc = new ManagementClass("Win32_BIOS");
                    ManagementObjectCollection moc = null;
                    moc = mc.GetInstances();
                    foreach (ManagementObject mo in moc)
                    {
                        if (null != mo["SerialNumber"])
                        {
                            serialNumber = mo["SerialNumber"].ToString();
                            break;
                        }
                    }
                    return serialNumber;
                }
                catch (Exception ex)
                {
                    if (ex.HResult != -2147217396)
                        Util.LogUtils.w(TAG, ex);

                    isWMISatus = false;
                }
                return string.Empty;
            }, String.Empty);

        }


        /// <summary>
        /// Matches 8-4-4-4-12 hexadecimal groups in any letter case. Each brace is optional by
        /// itself, so a brace on only one side also matches. A null guid makes IsMatch throw.
        /// </summary>
        private bool IsPhysicalAdapterGuid(string guid)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(
                @"^[{]?[0-9a-fA-F]{8}-([0-9a-fA-F]{4}-){3}[0-9a-fA-F]{12}[}]?$"
            );
            return regex.IsMatch(guid);
        }


        /// <summary>
        /// Yields one entry per Win32_NetworkAdapter instance, including adapters without a device
        /// ID; the fallback is an empty list rather than null.
        /// </summary>
        public List<string> GetMacList()
        {
            return CallFunWithTimeOut<List<string>>(vn, new List<string>());
        }

        List<string> vn()
        {
            using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapter"))
            {
                return searcher.Get().Cast<ManagementObject>().Select(p =>
                {
                    // Adapters whose PNPDeviceID is null are reported as the fixed text
                    // "NOMACGUID", so the list length still equals the number of adapters.
                    if (p.Properties["PNPDeviceID"].Value == null)
                        return "NOMACGUID";
                    return p.Properties["PNPDeviceID"].Value.ToString();
                }).Where(p => true).ToList();
            }
        }


        /// <summary>
        /// Returns the Model of the first Win32_DiskDrive whose model name does not contain
        /// "ASHMEM". A drive with a null Model throws, and that exception ends the search with
        /// String.Empty.
        /// </summary>
        public string GetHardDiskID()
        {
            return CallFunWithTimeOut(delegate ()
            {
                ManagementClass mc = null;
                try
                {
                    Thread.Sleep(waittime);
                    mc = new ManagementClass("Win32_DiskDrive");
                    ManagementObjectCollection moc = mc.GetInstances();
                    foreach (ManagementObject mo in moc)
                    {
                        // Get() reloads the instance's properties from WMI before Model is read.
                        mo.Get();
                        if (!mo["Model"].ToString().Contains("ASHMEM"))
                            return mo["Model"].ToString();
                    }
                }
                catch (Exception ex)
                {
                    if (ex.HResult != -2147217396)
                        Util.LogUtils.w(TAG, ex);

                    isWMISatus = false;
                }
                return string.Empty;
            }, String.Empty);

        }


        /// <summary>
        /// Reads ProcessorId from the first processor instance only; if that is null the result is
        /// String.Empty.
        /// </summary>
        public string GetCpuID()
        {
            return CallFunWithTimeOut<string>(delegate ()
            {
                ManagementClass mc = null;
                try
                {
                    string cpuid = string.Empty;
                    mc = new ManagementClass("Win32_Processor");
                    ManagementObjectCollection moc = mc.GetInstances();
                    Thread.Sleep(waittime);
                    foreach (ManagementObject mo in moc)
                    {
                        if (null != mo["ProcessorId"])
                            cpuid = mo["ProcessorId"].ToString();
                        break;
                    }
                    return cpuid;
                }
                catch (Exception ex)
                {
                    if (ex.HResult != -2147217396)
                        Util.LogUtils.w(TAG, ex);

                    isWMISatus = false;
                }
                return string.Empty;
            }, string.Empty);
        }

        /// <summary>
        /// Runs vm, the same memory-size query as GetMemorySize. The fallback GetSystemInfo() is
        /// evaluated eagerly as an argument, so the OS query runs on every call, before the memory
        /// query starts.
        /// </summary>
        public string GetSysInfo()
        {
            return CallFunWithTimeOut<string>(vm, GetSystemInfo());
        }

        /// <summary>
        /// Reads ProcessorNameString of the first CPU from the registry. A missing value gives "CPU
        /// (2.4Ghz)", and a timeout or exception gives "".
        /// </summary>
        public string GetCPUName()
        {
            return CallFunWithTimeOut(delegate ()
            {
                string cpuName = "CPU (2.4Ghz)";
                Thread.Sleep(waittime);
                RegistryKey key = null;
                object name = "未知";
                key = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0");

                if (key != null)
                {
                    name = key.GetValue("ProcessorNameString");
                    if (null != name)
                        return name.ToString().Trim().Replace("(TM)", "").Replace("(R)", "").Replace("-", string.Empty).Replace("CPU", "");
                }
                return cpuName;
            }, "");

        }

        /// <summary>
        /// Returns Product from the first Win32_BaseBoard instance with a non-empty Status, or
        /// String.Empty.
        /// </summary>
        public string GetBoardType()
        {
            return
                CallFunWithTimeOut(delegate ()
                {
                    ManagementClass mc = null;
                    try
                    {
                        Thread.Sleep(waittime);
                        string BoardType = string.Empty;
                        mc = new ManagementClass("Win32_BaseBoard");
                        ManagementObjectCollection moc = mc.GetInstances();
                        foreach (ManagementObject mo in moc)
                        {
                            if (null != mo["Status"] && !string.IsNullOrEmpty(mo["Status"].ToString()))
                            {
                                // A null Product throws here, and the catch below then yields
                                // String.Empty.
                                BoardType = mo["Product"].ToString();
                                break;
                            }
                        }
                        return BoardType;
                    }
                    catch (Exception ex)
                    {
                        if (ex.HResult != -2147217396)
                            Util.LogUtils.w(TAG, ex);

                        isWMISatus = false;
                    }
                    return string.Empty;
                }, String.Empty);
        }


        /// <summary>
        /// Same selection as GetBoardType, on the first baseboard with a non-empty Status, but
        /// returns Manufacturer.
        /// </summary>
        public string GetBoardManufacturer()
        {
            return CallFunWithTimeOut(delegate ()
            {
                Thread.Sleep(waittime);
                ManagementClass mc = null;
                try
                {
                    string BoardType = string.Empty;
                    mc = new ManagementClass("Win32_BaseBoard");
                    ManagementObjectCollection moc = mc.GetInstances();
                    foreach (ManagementObject mo in moc)
                    {
                        if (null != mo["Status"] && !string.IsNullOrEmpty(mo["Status"].ToString()))
                        {
                            BoardType = mo["Manufacturer"].ToString();
                            break;
                        }
                    }
                    return BoardType;
                }
                catch (Exception ex)
                {
                    if (ex.HResult != -2147217396)
                        Util.LogUtils.w(TAG, ex);

                    isWMISatus = false;
                }
                return string.Empty;
            }, string.Empty);
        }
        /// <summary>
        /// Returns {caption, size GB, free GB} as strings for one local fixed partition. When no
        /// partition matches, the delegate returns null, which passes through; the empty array only
        /// appears on timeout, so callers must handle both.
        /// </summary>
        public object[] GetDiskPartitioInfo(string partitionName)
        {
            return CallFunWithTimeOut<object[]>(delegate ()
            {
                double bytesPerGb = 1024 * 1024 * 1024;
                ManagementClass mc = null;
                ManagementObjectCollection moc = null;

                Thread.Sleep(waittime);
                try
                {
                    mc = new ManagementClass("Win32_LogicalDisk");
                    moc = mc.GetInstances();

                    foreach (ManagementObject mo in moc)
                    {
                        // Only disks whose Description equals this localized text for a local
                        // fixed disk are considered, so a differently localized Description never
                        // matches.
                        if (!mo["Description"].ToString().Equals("本地固定磁盘"))
                            continue;
                        // Colons are removed and case is ignored on both sides, so "c", "C:" and
                        // "c:" all select the caption "C:".
                        if (!mo["Caption"].ToString().Replace(":", string.Empty).ToLower().Equals(partitionName.Replace(":", string.Empty).ToLower()))
                            continue;

                        // Math.Ceiling rounds sizes up to whole GB, e.g. 250000000000 bytes /
                        // 1073741824 ≈ 232.83 gives "233".
                        object[] tempList = { mo["Caption"].ToString(), Math.Ceiling((Convert.ToDouble(mo["Size"]) / bytesPerGb)).ToString(), Math.Ceiling((Convert.ToDouble(mo["FreeSpace"]) / bytesPerGb)).ToString() };
                        return tempList;

                    }
                }
                catch (Exception ex)
                {
                    if (ex.HResult != -2147217396)
                        Util.LogUtils.w(TAG, ex);

                    isWMISatus = false;
                }
                return default;
            }, new object[] { });

        }

        /// <summary>
        /// Maps Environment.OSVersion to a display name plus the dotted version
        /// Major.Minor.Build.Revision; non-NT platforms get only the dotted version.
        /// </summary>
        public string GetSystemInfo()
        {
            Util.LogUtils.v(TAG, "GetSystemInfo");
            return CallFunWithTimeOut(delegate ()
            {
                OperatingSystem os = Environment.OSVersion;
                Version vs = os.Version;
                string versionInfo = vs.Major + "." + vs.Minor + "." + vs.Build + "." + vs.Revision;
                if (os.Platform == System.PlatformID.Win32NT)
                {
                    switch (os.Version.Major)
                    {
                        case 4:
                            return "NT " + versionInfo + "Service Pack 6";
                        case 5:
                            if (os.Version.Minor == 0)
                                return "Windows 2000  " + versionInfo + " Service Pack 4";
                            else
                                return "Windows XP  " + versionInfo + " Service Pack 3";
                        case 6:
                            if (os.Version.Minor == 0)
                                return "Windows 2008  " + versionInfo + " Service Pack 2";
                            else if (os.Version.Minor == 1)
                            {
                                // E.g. version 6.1.7601.0 yields "Windows 7  6.1.7601.0 Service
                                // Pack 1".
                                return "Windows 7  " + versionInfo + " Service Pack 1";
                            }
                            else if (os.Version.Minor == 2)
                            {
                                return "Windows 8  " + versionInfo + " Service Pack  Release Preview";
                            }
                            else if (os.Version.Minor == 3)
                            {
                                return "Windows 8.1  " + versionInfo + " Microsoft Corporation";
                            }
                            else if (os.Version.Minor == 4)
                            {
                                return "Windows 9  " + versionInfo + " Microsoft Corporation";
                            }
                            else if (os.Version.Minor == 5)
                            {
                                return "Windows 10  " + versionInfo + " Microsoft Corporation";
                            }
                            // Major 6 with a Minor above 5 leaves the switch and falls through to
                            // the bare versionInfo below.
                            break;
                        // Any major version other than 4, 5 or 6 gets the same dotted string as
                        // versionInfo, e.g. "10.0.19045.0".
                        default: return os.Version.Major + "." + os.Version.Minor + "." + os.Version.Build + "." + os.Version.Revision;
                    }
                }
                return versionInfo;

            }, String.Empty);
        }

        /// <summary>
        /// Returns true when both WMI objects can be constructed without throwing, and false on
        /// exception or timeout; unlike the other queries it does not set isWMISatus.
        /// </summary>
        public bool UsableWs()
        {
            return CallFunWithTimeOut(delegate ()
            {
                ManagementClass mc = null;
                try
                {
                    mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
                    new ManagementObjectSearcher("Select treeid from Win32_NetworkAdapterConfiguration");
                    return true;
                }
                catch (Exception ex)
                {
                    if (ex.HResult != -2147217396)
                        Util.LogUtils.w(TAG, ex);
                    return false;
                }
            }, false);
        }

        static string GetProcessParentIdName()
        {
            return "ParentProcessId";
        }

        static string GetProcessTableName()
        {
            return "Win32_Process";
        }
        static string GetCmdLineName()
        {
            return "CommandLine";
        }
        static string GetProcessIdName()
        {
            return "ProcessId";
        }
        static string GetExecutablePathName()
        {
            return "ExecutablePath";
        }
        /// <summary>
        /// Walks the process tree from the ids in idList, adding to that same caller's list. The
        /// result holds the sProcessMap processes whose Id ends up in idList, grouped by lower-case
        /// process name and keyed by that name's hash code; on timeout the result is null.
        /// </summary>
        public Dictionary<int, List<Process>> GetChildrenProcess(List<int> idList, Dictionary<int, Process> sProcessMap)
        {
            return CallFunWithTimeOut(delegate ()
            {
                var wql = string.Format("Select * from {0}", GetProcessTableName());

                bool end = false;
                // Repeats full scans of Win32_Process until a pass adds no id; each addition
                // forces another pass, so grandchildren of newly added processes are found.
                // Because an id already in idList is never added again, the loop ends.
                while (!end)
                {
                    end = true;
                    using (ManagementObjectCollection queryResults = (new ManagementObjectSearcher(wql)).Get())
                    {
                        foreach (ManagementObject process in queryResults)
                        {
                            Process mp = null;
                            if (process == null)
                                continue;
                            int ppid = Convert.ToInt32(process[GetProcessParentIdName()]);
                            int pid = Convert.ToInt32(process[GetProcessIdName()]);
                            // A candidate is an unlisted process whose parent is already listed,
                            // or whose pid is 0.
                            if ((pid == 0 || idList.Contains(ppid)) && !idList.Contains(pid))
                            {
                                try
                                {
                                    int runTime = MainWindow.instance.GetRunId(Process.GetProcessById(pid));
                                    // A run id of 0 from GetRunId excludes the process.
                                    if (runTime == 0)
                                    {
                                        continue;
                                    }
                                    if (sProcessMap.ContainsKey(pid))
                                    {
                                        mp = sProcessMap[pid];
                                        // DateTime ticks are 100 ns, so dividing by 10000 gives
                                        // milliseconds; the process is kept only if that equals
                                        // runTime and it has not exited.
                                        if (mp.StartTime.Ticks / 10000 != runTime
                                            || mp.HasExited)
                                        {
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        mp = Process.GetProcessById(pid);
                                        if (mp.StartTime.Ticks / 10000 != runTime ||
                                             mp.HasExited)
                                        {
                                            continue;
                                        }

                                    }
                                    idList.Add(pid);
                                    end = false;
                                }
                                catch (Exception e)
                                {
                                    // A process that exits between the WMI scan and GetProcessById
                                    // throws here; it is logged and skipped, and the scan goes on.
                                    Util.LogUtils.w(e.Message);
                                }
                            }
                        }
                    }


                }
                return sProcessMap.Where(x => idList.Contains(x.Value.Id)).GroupBy(x => x.Value.ProcessName.ToLower()).ToDictionary(x => x.Key.GetHashCode(), x => x.Select(y => y.Value).ToList());
            }, default);
        }
        /// <summary>
        /// Looks up one process by id through WMI and appends it to lsit when GetRunId gives a
        /// non-zero value; every exception inside is swallowed, and on timeout lsit is simply left
        /// unchanged.
        /// </summary>
        public void FindProcessAndChildren(int pid, bool isRoot, List<Process> lsit)
        {
            CallFunWithTimeOut(delegate ()
            {
                // The id is an int, so only digits are placed into the WQL condition.
                using (ManagementObjectCollection queryResults = (new ManagementObjectSearcher(string.Format("Select * from {0} Where {1}='{2}'",
                                                                                GetProcessTableName(), GetProcessIdName(), pid))).Get())
                {
                    // Only the first matching row is used; a process id matches at most one live
                    // process.
                    IEnumerator qr = queryResults.GetEnumerator();
                    if (qr.MoveNext())
                    {
                        var proc = qr.Current as ManagementObject;
                        if (proc != null)
                        {
                            try
                            {
                                string exePath = proc[GetExecutablePathName()].ToString();
                                string cmdline = (!isRoot && proc[GetCmdLineName()] != null && proc[GetCmdLineName()].ToString() != exePath) ? "" : (" " + proc[GetCmdLineName()].ToString()).Replace(exePath, "");
                                int pID = Convert.ToInt32(proc[GetProcessIdName()]);
                                var process = Process.GetProcessById(pID);
                                if (MainWindow.instance.GetRunId(process) != 0)
                                {
                                    lsit.Add(process);
                                }
                            }
                            catch (Exception e)
                            {
                            }
                        }
                    }
                }
            });

        }

        /// <summary>
        /// Returns the CommandLine of the given process, or String.Empty when no process matches or
        /// the value is null (its ToString throws and the exception is swallowed), and "" on
        /// timeout.
        /// </summary>
        public string GetCommandLineArgs(int processid)
        {
            return CallFunWithTimeOut(delegate ()
            {
                using (ManagementObjectCollection queryResults = (new ManagementObjectSearcher(string.Format("Select * from {0} Where {1}='{2}'",
                                                               GetProcessTableName(), GetProcessIdName(), processid))).Get())
                {
                    IEnumerator qr = queryResults.GetEnumerator();
                    if (qr.MoveNext())
                    {
                        var proc = qr.Current as ManagementObject;
                        if (proc != null)
                        {
                            try
                            {
                                return proc[GetCmdLineName()].ToString();

                            }
                            catch (Exception e)
                            {
                            }
                        }
                    }
                }
                return string.Empty;
            }, "");
        }
    }

}
