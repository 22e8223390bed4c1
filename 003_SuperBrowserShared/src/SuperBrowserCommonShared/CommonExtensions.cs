using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Newtonsoft.Json;

namespace SuperBrowserCommonShared
{
    /// <summary>
    /// 通用扩展方法
    /// </summary>
    public static class CommonExtensions
    {
        /// <summary>
        /// 日志标签（去掉首尾空白）
        /// </summary>
        public static string SetTag(this string tag)
        {
            // A null tag gives an empty string instead of throwing.
            return tag.SafeString().Trim();
        }

        /// <summary>
        /// null 转为空字符串
        /// </summary>
        public static string SafeString(this object obj)
        {
            return obj == null ? string.Empty : obj.ToString();
        }

        /// <summary>
        /// 委托的标签：声明类型.方法名
        /// </summary>
        public static string GetFuncTag(this Delegate func)
        {
            if (func == null)
            {
                return string.Empty;
            }
            // When DeclaringType is null, the tag is just "." followed by the method name.
            return func.Method.DeclaringType?.FullName + "." + func.Method.Name;
        }

        public static void Log(this Exception ex, string tag = null)
        {
            // Goes only to Trace listeners; with none added beyond the default, the line ends up
            // in debug output.
            Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{tag}] {ex}");
        }

        /// <summary>
        /// 取值，键不存在或为 null 时返回默认值
        /// </summary>
        public static TValue SafeGet<TKey, TValue>(this IDictionary<TKey, TValue> dic, TKey key)
        {
            // A null key returns default instead of letting TryGetValue throw. A missing key also
            // returns default, so a stored 0 or null looks the same as an absent key.
            if (dic == null || key == null)
            {
                return default(TValue);
            }
            dic.TryGetValue(key, out var value);
            return value;
        }

        public static string ToJSON(this object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static IEnumerable<T> WhereNot<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            // Deferred like Where: the predicate runs only when the result is enumerated.
            return source.Where(item => !predicate(item));
        }

        /// <summary>
        /// 跳过空白项后拼接
        /// </summary>
        public static string JoinNullOrWhiteSpace(this IEnumerable<string> source, string separator = ",")
        {
            // Example: ["a", " ", null, "b"] gives "a,b".
            return string.Join(separator, source.Where(item => !string.IsNullOrWhiteSpace(item)));
        }
    }
}
