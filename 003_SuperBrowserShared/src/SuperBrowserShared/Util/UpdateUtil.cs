using System;
using System.Reflection;

namespace SuperBrowserShared.Util
{
    public static class UpdateUtil
    {
        public static Version AppCurrentVersion()
        {
            // The entry assembly is null under some hosts, such as unmanaged callers; then this
            // library's own version is used.
            return (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;
        }
    }
}
