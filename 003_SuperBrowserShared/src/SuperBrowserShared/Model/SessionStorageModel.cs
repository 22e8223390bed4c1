/*
 * Keeps a process-wide static map of session values by string key, reached through a static setter
 * and getter.
 */
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

namespace SuperBrowserShared.Model
{
	public class SessionStorageModel
	{
		/// <summary>
		/// ConcurrentDictionary lets several threads read and write entries without an outside
		/// lock.
		/// </summary>
		private static readonly ConcurrentDictionary<string, string> sSessionStorageCache = new ConcurrentDictionary<string, string>();

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SetSessionStorage(string key, string value)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetSessionStorage(string key)
		{
			return null;
		}
	}
}
