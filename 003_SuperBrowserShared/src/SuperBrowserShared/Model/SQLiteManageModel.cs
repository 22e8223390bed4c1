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
    /// The browsers' shared SQLite files: nothing to prepare at start.
    /// </summary>
    public static class SQLiteManageModel
    {
        public static void awy()
        {
        }
    }
}
