using System.Collections.Concurrent;
using System.IO;

namespace VirtualFile.Windows.FullSync
{
    /// <summary>
    /// Data kept beside the items of one sync root, by remote path (the lock state of the WebDAV remote's
    /// items: LockManager), and the server state identifier (ETag) last seen for each item.
    /// </summary>
    public class ExternalDataManager
    {
        private readonly ConcurrentDictionary<string, object> data = new ConcurrentDictionary<string, object>();
        private static readonly ConcurrentDictionary<string, string> fileStateIdentifiers = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Names of the WebDAV properties the remote writes (in the client's own namespace).
        /// </summary>
        public const string PropLOCreateTime = "LOCreateTime";
        public const string PropLOModifyTime = "LOModifyTime";
        public const string PropFileAttributes = "FileAttributes";

        /// <summary>
        /// An item's external data (JSON) with its parent's under "parent"; unchanged when the parent has none.
        /// </summary>
        public static string AddParentData(string data, string parentData)
        {
            if (data == null || parentData == null)
                return data;
            var item = Newtonsoft.Json.Linq.JObject.Parse(data);
            item["parent"] = Newtonsoft.Json.Linq.JObject.Parse(parentData);
            return item.ToString(Newtonsoft.Json.Formatting.None);
        }

        public T Get<T>(string key) where T : class
        {
            return data.TryGetValue(key, out var value) ? value as T : null;
        }

        public void Set(string key, object value)
        {
            if (value == null)
                data.TryRemove(key, out _);
            else
                data[key] = value;
        }

        public static string GetLocalFileStateIdentifier(string itemPath)
        {
            return fileStateIdentifiers.TryGetValue(itemPath, out var etag) ? etag : null;
        }

        public static void SetLocalFileStateIdentifier(string itemPath, string etag)
        {
            fileStateIdentifiers[itemPath] = etag;
        }

        /// <summary>
        /// A write based on another state of the item than the one last seen (a stale ETag) is refused.
        /// </summary>
        public static void CheckFileIdentifierMatches(string itemPath, string etag)
        {
            var known = GetLocalFileStateIdentifier(itemPath);
            if (etag != null && known != null && etag != known)
                throw new IOException($"ETag {etag} of {itemPath} is stale (now {known})");
        }
    }
}
