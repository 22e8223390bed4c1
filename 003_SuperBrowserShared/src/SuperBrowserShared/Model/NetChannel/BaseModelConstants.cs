using System.Collections.Concurrent;

namespace SuperBrowserShared.Model.NetChannel
{
    /// <summary>
    /// Tunable values of the base library, by key (a value not set gives the default).
    /// </summary>
    public static class BaseModelConstants
    {
        public const string RECEIVE_BUFFER_SIZE = "receive_buffer_size";

        public static readonly ConcurrentDictionary<string, string> Values = new ConcurrentDictionary<string, string>();

        public static string GetValue(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out var value) ? value : defaultValue;
        }
    }
}
