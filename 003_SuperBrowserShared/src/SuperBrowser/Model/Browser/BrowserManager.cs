using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using SuperBrowserCommonShared.Browser;

namespace SuperBrowser.Model.Browser
{
    /// <summary>
    /// The embedded browser windows (SBrowser) by browser id, and the layout profile they share.
    /// </summary>
    public class BrowserManager
    {
        private static readonly BrowserManager instance = new BrowserManager();

        private readonly BrowserProfile profile = new BrowserProfile();

        /// <summary>
        /// Keyed by the data provider id. Adding a second window with the same id replaces the
        /// first in the map.
        /// </summary>
        private readonly ConcurrentDictionary<string, SBrowser> browsers = new ConcurrentDictionary<string, SBrowser>();

        public static BrowserManager GetInstance()
        {
            return instance;
        }

        public BrowserProfile GetProfile()
        {
            return profile;
        }

        /// <summary>the data of every open window</summary>
        public List<IBrowserDataProvider> Browsers => browsers.Values.Select(m => m.GetDataProvider()).ToList();

        public SBrowser GetBrowser(string id)
        {
            // A null id returns null instead of letting the dictionary throw.
            return id != null && browsers.TryGetValue(id, out var browser) ? browser : null;
        }

        internal void Add(SBrowser browser)
        {
            var id = browser.GetDataProvider().id;
            browsers[id] = browser;
            // The id is captured at add time, so the entry can be removed on Disposed without
            // asking the disposed window for it.
            browser.Disposed += (s, e) => browsers.TryRemove(id, out _);
        }
    }
}
