using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using SuperBrowserCommonShared.Helpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace SuperBrowserShared.Model
{
    /// <summary>
    /// The text set in use. The texts are hidden strings (TextKeyValue), so GetText gives the key.
    /// </summary>
    public static class LangeageManageModel
    {
        public static TextEnum Current { get; private set; }

        public static void ChangeLangeage(TextEnum textEnum)
        {
            Current = textEnum;
        }

        public static string GetText(string key)
        {
            return key;
        }

        public static void SetLanguage(object language)
        {
        }
    }
}
