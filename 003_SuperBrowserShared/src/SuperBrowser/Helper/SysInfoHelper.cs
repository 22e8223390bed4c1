/*
 * Collects hardware and OS facts about the running machine and turns some of them into
 * fixed-length uppercase hex identifiers. It also manages per-user Windows settings: autostart,
 * the http/https open command, trusted root certificates and desktop shortcuts. For identity, the
 * CPU ID, disk ID, WMI serial, sorted MAC list and computer name are joined in GetEncryptString,
 * the sand string is appended, and FormatHash MD5-hashes the result. Static results are cached in
 * fields, each filled once under its own lock object, and the machine code is also saved under the
 * HKCU key named by App.AppGuid. SetMachineSand only has an effect if it runs before a machine
 * code is first computed and saved.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Native;
using System;
using System.Collections.Generic;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using Microsoft.Win32;
using SuperBrowserShared;
using WinSuperBrowserShared.Model;
using System.Windows.Forms;

using System.Runtime.CompilerServices;

namespace SuperBrowser.Helper
{
	public partial class SysInfoHelper : INativeSysInfoHelper
	{
		/// <summary>
		/// Only the volume serial is read: the name and file-system buffers are passed as null with
		/// zero sizes.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "GetVolumeInformation")]
		private static extern int GetVolumeInformation(string lpRootPathName, string lpVolumeNameBuffer, int nVolumeNameSize, ref int lpVolumeSerialNumber, int lpMaximumComponentLength, int lpFileSystemFlags, string lpFileSystemNameBuffer, int nFileSystemNameSize);

		/// <summary>
		/// Declared but not called: GetComputerName uses Environment.MachineName.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "GetComputerNameEx")]
		private static extern bool GetComputerNameEx(COMPUTER_NAME_FORMAT NameType, StringBuilder lpBuffer, ref uint lpnSize);

		/// <summary>
		/// Used with GetProcAddress by LoadDllFunctionPersistence; ANSI marshalling matches
		/// GetProcAddress, which takes export names as ANSI strings.
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
		private static extern IntPtr LoadLibrary(string lpFileName);

		[DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
		private static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);

		/// <summary>
		/// Asks Windows to trim the given process's working set; EmptyWorkingSet calls it.
		/// </summary>
		[DllImport("kernel32.dll")]
		private static extern bool K32EmptyWorkingSet(IntPtr hProcess);

		/// <summary>
		/// GetPipeRemoteAppCertSign uses this and the next import to find the process at the other
		/// end of a pipe handle.
		/// </summary>
		[DllImport("kernel32.dll")]
		private static extern bool GetNamedPipeClientProcessId(IntPtr pipe, out uint clientProcessId);

		[DllImport("kernel32.dll")]
		private static extern bool GetNamedPipeServerProcessId(IntPtr pipe, out uint serverProcessId);

		/// <summary>
		/// Value name under this HKCU key is Application.ProductName; its data is the quoted
		/// executable path.
		/// </summary>
		private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

		/// <summary>
		/// SetDefaultBrowser derives the matching https key by replacing the "\http\" segment of
		/// this path.
		/// </summary>
		private const string HttpOpenKey = @"Software\Classes\http\shell\open\command";

		/// <summary>
		/// Creates every lock object before any static member can lock on it, because lock on a
		/// null reference throws.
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
			cpuID = null;
			machineName = null;
			hardDiskID = null;
		}

		private static readonly object sMakeMachineCodeLock;

		private static readonly object sMachinenameLock;

		private static readonly object sGetAuthorizeMachineCode;

		private static readonly object sGetGuidCode;

		/// <summary>
		/// Appended after the fingerprint before hashing; while null it concatenates as an empty
		/// string.
		/// </summary>
		private static string sMachineStringSand;

		private static int waittime
		{
			[MethodImplAttribute(MethodImplOptions.NoInlining)]
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// Raw pipe-joined fingerprint, built once by GetEncryptString.
		/// </summary>
		private static string sMachineString;

		private static string sMachineName = null;

		private static string sGuid = null;

		private static string sAuthorizeMachineCode;

		/// <summary>
		/// Cached MAC list, which also serves as its own lock object in GetMacList.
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

		private object machinecodeLock;

		/// <summary>
		/// Per-instance value, guarded by the static sMakeMachineCodeLock.
		/// </summary>
		private string machineCode;

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public SysInfoHelper()
		{
		}
		
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string GetMachineName()
		{
			lock (sMachinenameLock)
				return sMachineName ?? (sMachineName = GetComputerName());
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void SetMachineSand(string sand)
		{
			sMachineStringSand = sand;
		}

		/// <summary>
		/// A zero pointer yields null instead of a marshalling call; otherwise reads a
		/// null-terminated ANSI string.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static object MarshalNativeToManaged(IntPtr pNativeData)
		{
			return pNativeData == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(pNativeData);
		}

		/// <summary>
		/// Returns the first UUID row, or an empty string when WMI has no rows or the query throws;
		/// the result is not cached here.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		[MTAThread]
		public string GetUUID()
		{
			try
			{
				using (var searcher = new ManagementObjectSearcher("SELECT UUID FROM Win32_ComputerSystemProduct"))
					return searcher.Get().Cast<ManagementObject>().Select(m => m["UUID"]?.ToString()).FirstOrDefault() ?? string.Empty;
			}
			catch (Exception)
			{
				// 无 WMI（Mono）
				return string.Empty;
			}
		}

		/// <summary>
		/// Maps each requested export name to its address; a missing export maps to IntPtr.Zero,
		/// and a repeated name keeps its last lookup. If the library fails to load, the dictionary
		/// is empty. The module is never freed, so the addresses stay valid for the process.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public Dictionary<string, IntPtr> LoadDllFunctionPersistence(List<string> funNames, string dll, int type = 0)
		{
			var funs = new Dictionary<string, IntPtr>();
			try
			{
				var module = LoadLibrary(dll);
				if (module != IntPtr.Zero)
					foreach (var name in funNames)
						funs[name] = GetProcAddress(module, name);
			}
			catch (DllNotFoundException)
			{
				// 非 Windows 无 kernel32
			}
			return funs;
		}

		/// <summary>
		/// CreateSubKey opens the key or creates it, so the first write works on a fresh profile.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void CacheCodeString(string code, string key)
		{
			using (var reg = Registry.CurrentUser.CreateSubKey(@"Software\" + App.AppGuid))
				reg.SetValue(key, code);
		}

		/// <summary>
		/// Resolves in three steps: the instance field, then the registry value, and only if both
		/// are empty the computed hash, which is then persisted. Once stored, the registry value
		/// wins over later hardware or sand changes.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string GetMachineCode()
        {
			lock (sMakeMachineCodeLock)
			{
				if (string.IsNullOrEmpty(machineCode))
				{
					machineCode = GetCacheString("MachineCode");
					if (string.IsNullOrEmpty(machineCode))
						CacheCodeString(machineCode = ComputeMachineCode(), "MachineCode");
				}
				return machineCode;
			}
		}

		/// <summary>
		/// Returns the older-scheme code from GetMachineCodeTaskOld, which uses no registry cache.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string FetchMachineCodeB()
		{
			return GetMachineCodeTaskOld();
		}

		/// <summary>
		/// Returns null when the key or value is absent, or when the value is not a string.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string GetCacheString(string key)
		{
			using (var reg = Registry.CurrentUser.OpenSubKey(@"Software\" + App.AppGuid))
				return reg?.GetValue(key) as string;
		}

		/// <summary>
		/// Joins the five sources in a fixed order with "|" separators; changing the order or a
		/// source changes every computed machine code.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private string GetEncryptString()
		{
			return sMachineString ?? (sMachineString = GetCpuID() + "|" + GetHardDiskID() + "|" + WMIHelper.Instance.GetSerialNumber() + "|" + GetNicInfo() + "|" + GetComputerName());
		}

		/// <summary>
		/// Returns the serial as eight uppercase hex digits, e.g. 305419896 becomes "12345678" and
		/// -1 becomes "FFFFFFFF"; if kernel32 is missing, the serial stays 0 and the result is
		/// "00000000".
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private static string GetDiskVolume(object drvID)
		{
			int serial = 0;
			try
			{
				GetVolumeInformation(drvID + ":\\", null, 0, ref serial, 0, 0, null, 0);
			}
			catch (DllNotFoundException)
			{
				// 非 Windows 无 kernel32
			}
			return serial.ToString("X8");
		}

		/// <summary>
		/// Hash of the machine code plus the SMBIOS UUID, computed once and kept for the process
		/// lifetime.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string GetAuthorizeMachineCode()
		{
			lock (sGetAuthorizeMachineCode)
				return sAuthorizeMachineCode ?? (sAuthorizeMachineCode = FormatHash(GetMachineCode() + GetUUID(), 32));
		}

		/// <summary>
		/// Recomputes from the fingerprint without reading or writing the registry copy, though the
		/// fingerprint itself comes from the static cache.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string GetMachineCodeTaskNew()
		{
			return ComputeMachineCode();
		}

		/// <summary>
		/// Uses the first character of SystemDrive: "C:" gives 'C', which becomes root "C:\"; with
		/// the variable unset, 'C' is used.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string GetMachineCodeTaskOld()
		{
			return FormatHash(GetCpuID() + GetDiskVolume(Environment.GetEnvironmentVariable("SystemDrive")?.FirstOrDefault() ?? 'C'), 32);
		}

		/// <summary>
		/// Builds one JSON snapshot; "machineCode" comes through the cached and persisted path, and
		/// "board" joins manufacturer and model with a space.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public JObject GetMachineInfo(bool isInit)
		{
			return new JObject
			{
				["machineName"] = GetMachineName(),
				["machineCode"] = GetMachineCode(),
				["cpu"] = GetCPUName(),
				["board"] = GetBoardManufacturer() + " " + GetBoardType(),
				["memory"] = GetMemorySize(),
				["os"] = GetSystemInfo(),
				["macs"] = GetMacs(),
			};
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string GetMemorySize()
		{
			return WMIHelper.Instance.GetMemorySize();
		}

		/// <summary>
		/// The first caller's userid fixes the result; later calls return the cached value whatever
		/// userid they pass.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string GetGUID(string userid)
		{
			lock (sGetGuidCode)
				return sGuid ?? (sGuid = FormatHash(userid + GetMachineCode(), 32));
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private static string GetComputerName()
		{
			return Environment.MachineName;
		}

		/// <summary>
		/// Fills the cache on first use and returns a copy, so callers cannot change the shared
		/// list; an empty result leaves the cache empty, so the next call queries again.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static List<string> GetMacList()
		{
			lock (sMacs)
			{
				if (sMacs.Count == 0)
					sMacs.AddRange(GetMacAddress());
				return new List<string>(sMacs);
			}
		}

		/// <summary>
		/// Keeps non-loopback interfaces with 6-byte addresses, formats each as e.g.
		/// "00-1A-2B-3C-4D-5E", and sorts them so the fingerprint does not depend on enumeration
		/// order.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private static List<string> GetMacAddress()
		{
			return NetworkInterface.GetAllNetworkInterfaces()
				.Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.GetPhysicalAddress().GetAddressBytes().Length == 6)
				.Select(n => BitConverter.ToString(n.GetPhysicalAddress().GetAddressBytes())).OrderBy(m => m).ToList();
		}
		
		/// <summary>
		/// Queried once through WMIHelper and cached under hardDiskIDObject.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private static string GetHardDiskID()
		{
			lock (hardDiskIDObject)
				return hardDiskID ?? (hardDiskID = WMIHelper.Instance.GetHardDiskID());
		}

		/// <summary>
		/// Queried once through WMIHelper and cached under cpuIDObject.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private static string GetCpuID()
		{
			lock (cpuIDObject)
				return cpuID ?? (cpuID = WMIHelper.Instance.GetCpuID());
		}

		/// <summary>
		/// A null input gives an empty array, and null elements become null entries; an input that
		/// is not an object[] throws on the cast.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private static JArray ParseDiskPartitioInfo(object info)
		{
			return new JArray(((object[])info ?? new object[0]).Select(m => m?.ToString()));
		}

		/// <summary>
		/// E.g. "D:\data\x.txt" gives "D:\"; a relative path gives an empty root.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private static string GetPartitionName(object path)
		{
			return Path.GetPathRoot(path?.ToString());
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string GetSysInfo()
		{
			return WMIHelper.Instance.GetSysInfo();
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static string GetCPUName()
		{
			return WMIHelper.Instance.GetCPUName();
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static string GetBoardType()
		{
			return WMIHelper.Instance.GetBoardType();
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static string GetPhysicalMemory()
		{
			return WMIHelper.Instance.GetPhysicalMemory().ToString();
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static string GetUserName()
		{
			return Environment.UserName;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static string GetBoardManufacturer()
		{
			return WMIHelper.Instance.GetBoardManufacturer();
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static object[] GetDiskPartitioInfo(string partitionName)
		{
			return WMIHelper.Instance.GetDiskPartitioInfo(partitionName);
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static string GetSystemInfo()
		{
			return WMIHelper.Instance.GetSystemInfo();
		}

		/// <summary>
		/// The native result is ignored, and any exception, including a missing kernel32, is
		/// swallowed.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void EmptyWorkingSet(IntPtr handle)
		{
			try
			{
				K32EmptyWorkingSet(handle);
			}
			catch (Exception)
			{
				// 非 Windows 无 kernel32
			}
		}

		/// <summary>
		/// Reports whether any network interface is up, not whether a remote host answers.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public bool IsConnectInternet()
		{
			return NetworkInterface.GetIsNetworkAvailable();
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public JObject AddCert()
		{
			// 程序目录下 Cert 中的证书加入当前用户的受信任根证书
			var added = new JArray();
			// A missing Cert folder yields an empty list. Only ".crt" and ".cer" files are read,
			// and the extension match is case-sensitive.
			var dir = Path.Combine(BaseConfig.AppPath, "Cert");
			using (var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
			{
				store.Open(OpenFlags.ReadWrite);
				foreach (var file in Directory.Exists(dir) ? Directory.GetFiles(dir).Where(f => f.EndsWith(".crt") || f.EndsWith(".cer")) : new string[0])
				{
					var cert = new X509Certificate2(file);
					store.Add(cert);
					added.Add(cert.Thumbprint);
				}
			}
			// The caller gets ret 0 and the thumbprints of the certificates passed to the store.
			return new JObject { ["ret"] = 0, ["certs"] = added };
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public JArray GetMacs()
		{
			return new JArray(GetMacList());
		}

		/// <summary>
		/// 1 when the program is in the user's Run key, else 0; SetAutoStart(1/0) adds or removes it.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public int GetAutoStart()
		{
			// Only the presence of the value is checked, not whether its path matches the current
			// executable.
			using (var reg = Registry.CurrentUser.OpenSubKey(RunKey))
				return reg?.GetValue(Application.ProductName) == null ? 0 : 1;
		}

		/// <summary>
		/// Type 0 deletes the value, with no error if it is absent; any other type writes the
		/// quoted path. The result compares the 0/1 read-back with type, so it is true only for 0
		/// or 1 when the write took effect.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public bool SetAutoStart(int type)
		{
			using (var reg = Registry.CurrentUser.CreateSubKey(RunKey))
			{
				if (type == 0)
					reg.DeleteValue(Application.ProductName, false);
				else
					reg.SetValue(Application.ProductName, "\"" + Application.ExecutablePath + "\"");
			}
			return GetAutoStart() == type;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public bool UsableWs()
		{
			return WMIHelper.Instance.UsableWs();
		}

		/// <summary>
		/// True when the user's http open command runs this program, as SetDefaultBrowser sets it.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public bool IsDefaultBrowser()
		{
			// Checks only the http key's default value; the https key is not read.
			using (var reg = Registry.CurrentUser.OpenSubKey(HttpOpenKey))
				return (reg?.GetValue("") as string)?.Contains(Application.ExecutablePath) == true;
		}

		/// <summary>
		/// Writes the quoted executable followed by "%1" to both scheme keys; the shell replaces %1
		/// with the URL being opened.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void SetDefaultBrowser()
		{
			foreach (var scheme in new[] { HttpOpenKey, HttpOpenKey.Replace(@"\http\", @"\https\") })
				using (var reg = Registry.CurrentUser.CreateSubKey(scheme))
					reg.SetValue("", "\"" + Application.ExecutablePath + "\" \"%1\"");
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public JArray GetScreenInfo()
		{
			// Bounds are virtual-screen pixels, so monitors left of or above the primary one have
			// negative x or y.
			return new JArray(Screen.AllScreens.Select(m => new JObject { ["width"] = m.Bounds.Width, ["height"] = m.Bounds.Height, ["x"] = m.Bounds.X, ["y"] = m.Bounds.Y, ["primary"] = m.Primary }));
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string GetLanguageInfo()
		{
			// Returns a culture name such as "en-US".
			return CultureInfo.CurrentUICulture.Name;
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string GetBrowserMachineCode()
		{
			// Ties the persisted machine code to the current Windows user name, so each account on
			// one machine gets a different code.
			return FormatHash(GetMachineCode() + GetUserName(), 32);
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public Dictionary<string, long> GetDriverInfo()
		{
			// ToDictionary throws if two drives report the same DiskPath.
			return WMIHelper.Instance.GetLogicalDrives().ToDictionary(m => m.DiskPath, m => m.DiskFreeSpace);
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static void RunCmd(string cmd)
		{
			var windows = Environment.OSVersion.Platform == PlatformID.Win32NT;
			// Blocks until the shell exits; output is not captured and no window is shown.
			Process.Start(new ProcessStartInfo(windows ? "cmd.exe" : "/bin/sh", (windows ? "/c " : "-c ") + cmd) { CreateNoWindow = true, UseShellExecute = false })?.WaitForExit();
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void CopyDependFiles(string src, string dst)
		{
			foreach (var file in Directory.GetFiles(src, "*", SearchOption.AllDirectories))
			{
				// Rebuilds the relative path from the prefix, e.g. src "C:\a" and file
				// "C:\a\b\c.dll" give "b\c.dll" under dst.
				var target = Path.Combine(dst, file.Substring(src.Length).TrimStart(Path.DirectorySeparatorChar, '\\'));
				// Copies only when the target is missing or older than the source, so repeated
				// runs skip unchanged files.
				if (!File.Exists(target) || File.GetLastWriteTimeUtc(target) < File.GetLastWriteTimeUtc(file))
				{
					Directory.CreateDirectory(Path.GetDirectoryName(target));
					File.Copy(file, target, true);
				}
			}
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string GetPipeRemoteAppCertSign(IntPtr pipeHandle, int type = 0)
		{
			try
			{
				uint pid;
				// Type 0 reads the client's process id, any other type the server's; a failed
				// lookup returns null.
				if (!(type == 0 ? GetNamedPipeClientProcessId(pipeHandle, out pid) : GetNamedPipeServerProcessId(pipeHandle, out pid)))
					return null;
				// Returns the Subject of the certificate that Authenticode-signed the remote
				// process's executable.
				return X509Certificate.CreateFromSignedFile(Process.GetProcessById((int)pid).MainModule.FileName).Subject;
			}
			catch (Exception)
			{
				// 无签名，或非 Windows 无 kernel32
				return null;
			}
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void CreatShortcut(string desktopPath, string quickname, string apppath, string description)
		{
			// Internet shortcut (.url) to the program: opened by the shell like a link
			File.WriteAllText(Path.Combine(desktopPath, quickname + ".url"), "[InternetShortcut]\r\nURL=" + new Uri(apppath).AbsoluteUri + "\r\nIconFile=" + apppath + "\r\nIconIndex=0\r\nComment=" + description + "\r\n");
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string GetFilePathWithVolumeName(string filepath)
		{
			var root = Path.GetPathRoot(filepath);
			// Replaces the root with the volume label, e.g. "D:\docs\a.txt" on a volume labelled
			// "Data" becomes "Data\docs\a.txt"; a path with no root is returned unchanged.
			return string.IsNullOrEmpty(root) ? filepath : Path.Combine(new DriveInfo(root).VolumeLabel, filepath.Substring(root.Length));
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private string ComputeMachineCode()
		{
			// The sand is appended after the fingerprint, so different sand values on one machine
			// give unrelated codes.
			return FormatHash(GetEncryptString() + sMachineStringSand, 32);
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private string GetCultureCode()
		{
			// Returns the numeric LCID as decimal text, e.g. 1033 for en-US.
			return CultureInfo.CurrentCulture.LCID.ToString();
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private string GetNicInfo()
		{
			// Joins the sorted MAC list with commas, giving the fourth field of the fingerprint.
			return string.Join(",", GetMacList());
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		internal static string FormatHash(object d, int len)
		{
			using (var md5 = MD5.Create())
			{
				// The MD5 digest becomes 32 uppercase hex digits without dashes; a null input is
				// hashed as an empty string.
				var hex = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(d?.ToString() ?? ""))).Replace("-", "");
				// len clips the digest: 32 returns it whole, 8 keeps the first eight digits, and
				// anything above 32 is clamped to 32.
				return hex.Substring(0, Math.Min(len, hex.Length));
			}
		}

		/// <summary>
		/// Matches the Win32 COMPUTER_NAME_FORMAT values passed as the first argument of
		/// GetComputerNameEx.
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
