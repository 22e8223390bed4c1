using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace SuperBrowserShared.Model
{
    public static class StringExtensions
    {
        public static bool startWithIgnoreCase(this string text, string prefix)
        {
            // A null text gives false rather than throwing; case and culture are both ignored.
            return text != null && text.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
        }
    }
}
