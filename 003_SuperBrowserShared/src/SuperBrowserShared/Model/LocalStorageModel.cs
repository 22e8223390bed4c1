/*
 * Declares a class whose members are all static. It works as a process-wide key and value store
 * over strings, read and written by key, with optional memory caching, asynchronous execution
 * through a callback and an alternate save path. It also declares a keyed JSON queue that takes a
 * predicate and a retry limit. Private helpers take object-typed keys for file naming and queue
 * handling.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Model
{
	public class LocalStorageModel
	{
		/// <summary>
		/// The readonly modifier fixes only the reference. Entries stay mutable, last for the life
		/// of the process and are shared by every caller.
		/// </summary>
		private static readonly Dictionary<string, string> sLocalStorageCache = new Dictionary<string, string>();

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Clear()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetFileName(object path, object key)
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void AsyncSetLocalStorage(string key, string value, bool memoryCache = true, bool isAsync = true, string savePath = null)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SetLocalStorage(string key, string value, bool memoryCache = true)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void AsyncGetLocalStorage(string key, Action<string> callback, bool memoryCache = true, bool isAsync = true, string savePath = null)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetLocalStorage(string key, bool memoryCache = true)
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Queue(string key, JObject obj, Func<JObject, bool> action, int maxTry = 3)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static JObject LoadQueue(object key)
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void SaveQueue(object key, object obj)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void TryAdd(object key, object obj)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool TryGet(object key, out KeyValuePair<string, JToken> valuePair)
		{
			// An out parameter must be assigned before the method returns, so the pair gets its
			// default value, which has a null key and a null token.
			valuePair = default(KeyValuePair<string, JToken>);
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void TryDel(object key, object dataKey)
		{
		}
	}
}
