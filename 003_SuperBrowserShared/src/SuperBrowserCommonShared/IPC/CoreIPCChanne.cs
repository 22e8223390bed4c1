/*
 * Offers a static facade over the native IPC channel that CommonNativeIMP exposes, forwarding
 * lifecycle control, observer registration and message sending to it. Every wrapper re-reads the
 * channel property on each call, so a channel registered later is picked up without re-creating
 * anything. The notification helpers are thin layers over SendMsgSelf.
 */
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Native;
namespace SuperBrowserCommonShared.IPC
{
	public class CoreIPCChanne
	{
		/// <summary>
		/// The channel the host registered with CommonNativeIMP.Init; callers go through the
		/// static wrappers below, which do nothing (false/null) until then.
		/// </summary>
		private static INativeCoreIPCChanne SChanne
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return CommonNativeIMP.IPCChanne;
			}
		}
		public static bool IsStart
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Checking for null first makes IsStart read false instead of throwing when no
				// channel is registered.
				return SChanne != null && SChanne.IsStart;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetChannelId()
		{
			return SChanne?.GetChannelId();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void AddObserver(string tag, string name, ICoreIPCChanneObserver observer)
		{
			SChanne?.AddObserver(tag, name, observer);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void RemoveObserver(string id)
		{
			SChanne?.RemoveObserver(id);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Start()
		{
			SChanne?.Start();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Stop()
		{
			SChanne?.Stop();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ReStart()
		{
			SChanne?.ReStart();
		}
		/// <summary>
		/// Each Notify method sends a fixed action name with no JSON payload through SendMsgSelf. A
		/// null processId is passed through unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool NotifyAppActive(int? processId = default(int?))
		{
			return SendMsgSelf("AppActive", null, processId);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool NotifyApplicationKill(int? processId = default(int?))
		{
			return SendMsgSelf("ApplicationKill", null, processId);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool NotifyApplicationExit(int? processId = default(int?))
		{
			return SendMsgSelf("ApplicationExit", null, processId);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool NotifyWinMenuHiden(int? processId = default(int?))
		{
			return SendMsgSelf("WinMenuHiden", null, processId);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool SendMsgSelf(string action, JObject jsonData = null, int? processId = default(int?))
		{
			// The && short-circuits, so the result is true only when a channel exists and its own
			// SendMsgSelf returns true.
			return SChanne != null && SChanne.SendMsgSelf(action, jsonData, processId);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Task SendMsg(string tag, string action, JObject jsonData = null, string tagex = null)
		{
			// With no channel this returns a null Task, and awaiting null throws
			// NullReferenceException, so callers must check the result for null before awaiting
			// it.
			return SChanne?.SendMsg(tag, action, jsonData, tagex);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CoreIPCChanne()
		{
		}
	}
}
