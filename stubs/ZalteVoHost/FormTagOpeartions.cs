// Stand-in for the tab strip of the ZalteVo host program's main window, which WebBrowserManagerModule
// opens its management pages in. It draws nothing: it keeps the open tabs (key, form type, title, url,
// path) in order, shows one again by its key, closes and reloads them, so the module's calls land somewhere.
using System;
using System.Collections.Generic;
using System.Linq;

namespace RaltaTiaBllRelease
{
    public static class FormTagOpeartions
    {
        public class Tab
        {
            public string Key, Title, Url, Path;
            public Type FormType;
            public int Loads = 1;
        }

        /// <summary>The open tabs, oldest first; Shown is the one in front.</summary>
        public static readonly List<Tab> Tabs = new List<Tab>();
        public static Tab Shown { get; private set; }

        /// <summary>Shows the tab of that key on the url, or opens one.</summary>
        public static void AddOrShowTabNotCloseForm(Type formType, string title, string text, string icon, bool notClose, string url, string key)
        {
            lock (Tabs)
            {
                Tab tab = Tabs.FirstOrDefault(t => t.Key == key);
                if (tab == null)
                    AddTabNotCloseForm(formType, title, text, icon, notClose, url, key);
                else
                    (Shown = tab).Url = url;
            }
        }

        /// <summary>Opens another tab, even when one of that key is open.</summary>
        public static void AddTabNotCloseForm(Type formType, string title, string text, string icon, bool notClose, string url, string key)
        {
            lock (Tabs)
                Tabs.Add(Shown = new Tab { Key = key, FormType = formType, Title = title, Url = url });
        }

        /// <summary>Closes the tab of browserId and shows the tab of that key on the url and path.</summary>
        public static void AddOrShowTabFormHideAndRemove(string browserId, string url, string key, string path, string name, string title)
        {
            lock (Tabs)
            {
                RemoveForm(browserId);
                AddOrShowTabNotCloseForm(null, title, title, null, true, url, key);
                Shown.Path = path;
            }
        }

        public static void RemoveForm(string key)
        {
            lock (Tabs)
                Tabs.RemoveAll(t => t.Key == key);
        }

        /// <summary>Loads the tab of that key again.</summary>
        public static void RestartForm(string key)
        {
            lock (Tabs)
                Tabs.Where(t => t.Key == key).ToList().ForEach(t => t.Loads++);
        }
    }

    /// <summary>The host's browser-management form (a tab's form type).</summary>
    public class FBrowserManagement
    {
    }
}
