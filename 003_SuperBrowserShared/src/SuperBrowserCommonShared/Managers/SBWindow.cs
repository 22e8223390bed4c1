using System.Collections.Concurrent;

namespace SuperBrowserCommonShared.Managers
{
    /// <summary>
    /// 程序的窗口，按名字登记；关闭时从登记中移除
    /// </summary>
    public class SBWindow
    {
        private static readonly ConcurrentDictionary<string, SBWindow> windows = new ConcurrentDictionary<string, SBWindow>();

        public string Name { get; }

        public SBWindow(string name)
        {
            Name = name;
            // A second window with the same name replaces the first in the registry. Closing the
            // older one then removes the newer one's entry, because removal goes by name only.
            windows[name] = this;
        }

        public static SBWindow GetSBWindow(string name)
        {
            return windows.TryGetValue(name, out SBWindow window) ? window : null;
        }

        public void Close()
        {
            windows.TryRemove(Name, out _);
        }
    }
}
