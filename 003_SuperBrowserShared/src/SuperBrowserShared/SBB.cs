using System;

namespace SuperBrowserShared
{
    public static class SBB
    {
        /// <summary>
        /// The host's application context. The host (stubs/CefHost) calls modules on its own thread and
        /// keeps no UI thread of its own, so Invoke runs the work at once on the calling thread.
        /// </summary>
        public static class ApplicationContext
        {
            public static void Invoke(Action action)
            {
                action();
            }
        }
    }
}
