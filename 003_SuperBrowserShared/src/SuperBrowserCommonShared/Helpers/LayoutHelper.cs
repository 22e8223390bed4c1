using System;

namespace SuperBrowserCommonShared.Helpers
{
    public static class LayoutHelper
    {
        /// <summary>The folder the program runs from.</summary>
        public static string GetRuntimeFolder()
        {
            return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
        }
    }
}
