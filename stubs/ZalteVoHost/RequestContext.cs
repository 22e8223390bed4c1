// Stand-in for the embedded browser engine's request context (its network stack and HTTP cache).
// The default context's cache is a folder (CachePath); ClearCache empties it.
using System.IO;

namespace Superview.Context
{
    public class RequestContext
    {
        private static readonly RequestContext defaultContext = new RequestContext();

        public string CachePath { get; set; } = Path.Combine(Path.GetTempPath(), "Superview", "Cache");

        public static RequestContext GetDefaultRequestContext()
        {
            return defaultContext;
        }

        public void ClearCache(bool includeDisk)
        {
            if (!includeDisk || !Directory.Exists(CachePath))
                return;
            foreach (string file in Directory.GetFiles(CachePath))
                File.Delete(file);
            foreach (string dir in Directory.GetDirectories(CachePath))
                Directory.Delete(dir, true);
        }
    }
}
