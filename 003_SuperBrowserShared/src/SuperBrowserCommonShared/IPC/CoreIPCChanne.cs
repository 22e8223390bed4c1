using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SuperBrowserCommonSharedClient.IPC;
namespace SuperBrowserCommonShared.IPC
{
	/// <summary>
	/// Static entry point for messages to the core process; every member is static, so instances
	/// carry no state.
	/// </summary>
	public class CoreIPCChanne
	{
		/// <summary>
		/// Only member typed as the native channel interface; callers go through the static
		/// wrappers below.
		/// </summary>
		private static INativeCoreIPCChanne SChanne
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return null;
			}
		}
		public static bool IsStart
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return default(bool);
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetChannelId()
		{
			return null;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void AddObserver(string tag, string name, ICoreIPCChanneObserver observer)
		{
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void RemoveObserver(string id)
		{
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Start()
		{
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Stop()
		{
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ReStart()
		{
		}
		/// <summary>
		/// processId is optional and defaults to null; the same applies to the kill, exit and
		/// menu-hidden notifications.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool NotifyAppActive(int? processId = default(int?))
		{
			return default(bool);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool NotifyApplicationKill(int? processId = default(int?))
		{
			return default(bool);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool NotifyApplicationExit(int? processId = default(int?))
		{
			return default(bool);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool NotifyWinMenuHiden(int? processId = default(int?))
		{
			return default(bool);
		}
		/// <summary>
		/// jsonData and processId may both be omitted; action alone is enough to call it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool SendMsgSelf(string action, JObject jsonData = null, int? processId = default(int?))
		{
			return default(bool);
		}
		/// <summary>
		/// Returns a Task rather than a bool, unlike the Notify methods, so a caller gets no
		/// success flag from it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Task SendMsg(string tag, string action, JObject jsonData = null, string tagex = null)
		{
			return null;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CoreIPCChanne()
		{
		}
	}
}
