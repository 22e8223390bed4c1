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
    /// Collects what a data provider is made from (id, run type, start info, screen) and makes it.
    /// </summary>
    public class REBundle
    {
        public static int awB = (int)BrowserTypeEnum.Standard;
        public static int avP = (int)BrowserTypeEnum.Standard;
        public static int awM = (int)BrowserTypeEnum.Standard;

        private object browserId;
        private object starInfo;
        public int awv;
        public System.Drawing.Rectangle awL;
        public int awA;

        public void awX(object browserId)
        {
            this.browserId = browserId;
        }

        public void awx(object starInfo)
        {
            this.starInfo = starInfo;
        }

        public Cef_DataProvider gPb7LqJfXHXebn1RXZ()
        {
            return new Cef_DataProvider { BrowserIdData = browserId, RunType = awv, StarInfo = starInfo, WorkingArea = awL, BrowserType = awA };
        }

        public static string GetAssemblyName()
        {
            return typeof(REBundle).Assembly.GetName().Name;
        }
    }
}
