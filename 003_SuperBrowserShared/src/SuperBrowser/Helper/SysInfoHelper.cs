using Fleck;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Native;
using System;
using System.Collections.Generic;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using System.Windows.Forms;

using Logger = SuperBrowserCommonShared.Logger;
using System.Data.SQLite;
using System.Runtime.CompilerServices;

namespace SuperBrowser.Helper
{
	public partial class SysInfoHelper : INativeSysInfoHelper
	{
		/// <summary>
		/// The answer is a nonzero int on success and zero on failure. The volume serial comes back
		/// through the ref argument. The name and file-system buffers are passed as plain strings,
		/// so nothing is read back from them.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "GetVolumeInformation")]
		private static extern int GetVolumeInformation(string lpRootPathName, string lpVolumeNameBuffer, int nVolumeNameSize, ref int lpVolumeSerialNumber, int lpMaximumComponentLength, int lpFileSystemFlags, string lpFileSystemNameBuffer, int nFileSystemNameSize);

		/// <summary>
		/// Every helper below returns a fixed default, so this import and GetVolumeInformation
		/// above are declared but never called in this file.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "GetComputerNameEx")]
		private static extern bool GetComputerNameEx(COMPUTER_NAME_FORMAT NameType, StringBuilder lpBuffer, ref uint lpnSize);

		/// <summary>
		/// Each lock object is created here, before any instance exists. The readonly locks can
		/// therefore never be null when a method takes them.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		static SysInfoHelper()
		{
			sMakeMachineCodeLock = new object();
			sMachinenameLock = new object();
			sGetAuthorizeMachineCode = new object();
			sGetGuidCode = new object();
			hardDiskIDObject = new object();
			cpuIDObject = new object();
			machineNameObject = new object(); 
			// These identity caches start as null. A null value can mean "not yet computed" as
			// well as "no value", so a check against null cannot tell the two apart.
			cpuID = null;
			machineName = null;
			hardDiskID = null;
		}

		private static readonly object sMakeMachineCodeLock;

		private static readonly object sMachinenameLock;

		private static readonly object sGetAuthorizeMachineCode;

		private static readonly object sGetGuidCode;

		private static string sMachineStringSand;

		/// <summary>
		/// Always zero. Any wait or retry that multiplies by this value takes no time.
		/// </summary>
		private static int waittime
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get
			{
				return 0;
			}
		}

		private static string sMachineString;

		private static string sMachineName = null;

		private static string sGuid = null;

		private static string sAuthorizeMachineCode;

		/// <summary>
		/// One list is shared by every instance and is never replaced. Whatever fills it has to
		/// guard concurrent writes.
		/// </summary>
		private static readonly List<string> sMacs = new List<string>();

		private SysInfoHelper.get_messageFun get_code = null;

		private SysInfoHelper.releaseFun releases = null;

		private static object machineNameObject;

		private static string machineName;

		private static object hardDiskIDObject;

		private static string hardDiskID;

		private static object cpuIDObject;

		private static string cpuID;

		/// <summary>
		/// Unlike the static locks, this field is never assigned in the shown code, so it stays
		/// null. Locking on it would throw ArgumentNullException.
		/// </summary>
		private object machinecodeLock;

		private string machineCode;

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public SysInfoHelper()
		{
		}
		
		/// <summary>
		/// Every query below hands back a fixed default: null for strings, objects and collections,
		/// 0 for ints, and true for the yes/no checks. Callers must handle these values and must
		/// not dereference the null results.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string GetMachineName()
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void SetMachineSand(string sand)
		{
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static object MarshalNativeToManaged(IntPtr pNativeData)
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		[MTAThread]
		public string GetUUID()
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public Dictionary<string, IntPtr> LoadDllFunctionPersistence(List<string> funNames, string dll, int type = 0)
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void CacheCodeString(string code, string key)
		{
			
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string GetMachineCode()
        {
            return null;
        }

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string FetchMachineCodeB()
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string GetCacheString(string key)
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private string GetEncryptString()
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private static string GetDiskVolume(object drvID)
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string GetAuthorizeMachineCode()
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string GetMachineCodeTaskNew()
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string GetMachineCodeTaskOld()
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public JObject GetMachineInfo(bool isInit)
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string GetMemorySize()
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string GetGUID(string userid)
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private static string GetComputerName()
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static List<string> GetMacList()
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private static List<string> GetMacAddress()
		{
			return null;
		}
		
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private static string GetHardDiskID()
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private static string GetCpuID()
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private static JArray ParseDiskPartitioInfo(object info)
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private static string GetPartitionName(object path)
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string GetSysInfo()
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static string GetCPUName()
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static string GetBoardType()
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static string GetPhysicalMemory()
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static string GetUserName()
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static string GetBoardManufacturer()
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static object[] GetDiskPartitioInfo(string partitionName)
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static string GetSystemInfo()
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void EmptyWorkingSet(IntPtr handle)
		{
		}

		/// <summary>
		/// Always true, so callers never see an offline state from this method.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public bool IsConnectInternet()
		{
			return true;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public JObject AddCert()
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public JArray GetMacs()
		{
			return null;
		}

		/// <summary>
		/// Always 0. SetAutoStart below reports success but changes nothing, so a read after a
		/// write still returns 0.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public int GetAutoStart()
		{
			return 0;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public bool SetAutoStart(int type)
		{
			return true;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public bool UsableWs()
		{
			return true;
		}

		/// <summary>
		/// Always true. Callers therefore never get as far as calling SetDefaultBrowser, which is
		/// empty in any case.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public bool IsDefaultBrowser()
		{
			return true;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void SetDefaultBrowser()
		{
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public JArray GetScreenInfo()
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string GetLanguageInfo()
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string GetBrowserMachineCode()
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public Dictionary<string, long> GetDriverInfo()
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static void RunCmd(string cmd)
		{
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void CopyDependFiles(string src, string dst)
		{
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string GetPipeRemoteAppCertSign(IntPtr pipeHandle, int type = 0)
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void CreatShortcut(string desktopPath, string quickname, string apppath, string description)
		{
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string GetFilePathWithVolumeName(string filepath)
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private string ComputeMachineCode()
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private string GetCultureCode()
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private string GetNicInfo()
		{
			return null;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		internal static string FormatHash(object d, int len)
		{
			return null;
		}

		/// <summary>
		/// The values follow the Win32 COMPUTER_NAME_FORMAT order from 0 to 7. GetComputerNameEx
		/// receives them as raw integers, so do not reorder them or insert new members.
		/// </summary>
		private enum COMPUTER_NAME_FORMAT
		{
			ComputerNameNetBIOS = 0,
			ComputerNameDnsHostname = 1,
			ComputerNameDnsDomain = 2,
			ComputerNameDnsFullyQualified = 3,
			ComputerNamePhysicalNetBIOS = 4,
			ComputerNamePhysicalDnsHostname = 5,
			ComputerNamePhysicalDnsDomain = 6,
			ComputerNamePhysicalDnsFullyQualified = 7
		}
	}
}
