using System.Collections.Concurrent;

namespace SuperBrowserShared.Model
{
    /// <summary>
    /// Addresses a browser synced under a tag, and the tab item (host) each one names.
    /// </summary>
    public class AddressAtildeStorage
    {
        private static readonly AddressAtildeStorage instance = new AddressAtildeStorage();
        private readonly ConcurrentDictionary<string, string> data = new ConcurrentDictionary<string, string>();

        public static AddressAtildeStorage GetInstance() { return instance; }

        public void SaveBrowserSyncWorkUrlData(string tag, string address)
        {
            data[tag] = address;
        }

        /// <summary>
        /// "host[:port][/path]" gives the host; null for an unknown tag.
        /// </summary>
        public WebTabItem GetWebTabItem(string tag)
        {
            if (!data.TryGetValue(tag, out var address))
            {
                return null;
            }
            var host = address.Trim().Split('/', '?', '#')[0].Split(':')[0];
            return new WebTabItem { uri = address, host = host };
        }
    }
}
