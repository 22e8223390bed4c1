// Stand-in for the embedded browser (CEF) core that SystemInfoModule talks to: its render pool's
// task scheduler, its locale and its browser processes' debug switch. It renders nothing: it runs
// the work on the thread pool and keeps the values it is handed, for the browsers it would start.
using System.Threading.Tasks;

namespace SuperBrowserShared.CefCore
{
    public static class CefRenderPool
    {
        public static TaskScheduler WorkTaskScheduler { get; } = TaskScheduler.Default;
    }

    public class CefI18N
    {
        private static readonly CefI18N instance = new CefI18N();

        public static CefI18N GetInstance() { return instance; }

        /// <summary>The pages' language, as last handed in.</summary>
        public string Language { get; private set; }

        public void OnLanguageChanged(string language) { Language = language; }
    }

    public static class BrowserProcessHandler
    {
        /// <summary>The remote-debugging mode the browser processes get when they start.</summary>
        public static int DebugControl { get; private set; }

        public static void ChangeDebugControl(int mode) { DebugControl = mode; }
    }
}
