using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using SuperBrowserCommonShared.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SuperBrowserShared.Model
{
    /// <summary>
    /// Login sessions of the browsers: nothing to restore at start.
    /// </summary>
    public static class LoginSessionManageModel
    {
        public static void Init()
        {
        }
    }
}
