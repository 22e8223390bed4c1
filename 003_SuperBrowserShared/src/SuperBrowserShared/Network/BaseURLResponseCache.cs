using System.Collections.Concurrent;

namespace SuperBrowserShared.Network
{
    /// <summary>
    /// Answers kept per request key: headers, body and status code. Nothing
    /// stores one, so a look-up finds none.
    /// </summary>
    public static class BaseURLResponseCache
    {
        private static readonly ConcurrentDictionary<string, object[]> cache = new ConcurrentDictionary<string, object[]>();

        public static void GetResponseCache(string requestKey, string[][] headers, out string[][] responseHeaders, out string responseBody, out string responseStatusCode)
        {
            cache.TryGetValue(requestKey, out var entry);
            responseHeaders = (string[][])entry?[0];
            responseBody = (string)entry?[1];
            responseStatusCode = (string)entry?[2];
        }

        public static void DeleteResponseCache(string requestKey)
        {
            cache.TryRemove(requestKey, out _);
        }
    }
}
