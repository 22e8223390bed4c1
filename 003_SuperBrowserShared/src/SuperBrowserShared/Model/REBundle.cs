/*
 * Collects the settings for a data provider and builds one of the right type. The builder is set
 * through SetBrowserId, SetStarInfo and its public fields, then CreateDataProvider copies all of
 * them into the new provider. The provider's Profile is not set here, so its BrowserId falls back
 * to the raw id until a profile is attached.
 */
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
        /// <summary>
        /// All three run types default to Standard and can be reassigned globally.
        /// </summary>
        public static int BrowserRunType = (int)BrowserTypeEnum.Standard;
        public static int WorkbenchRunType = (int)BrowserTypeEnum.Standard;
        public static int ContainerRunType = (int)BrowserTypeEnum.Standard;

        private object browserId;
        private object starInfo;
        public int RunType;
        public System.Drawing.Rectangle WorkingArea;
        public int BrowserType;

        public void SetBrowserId(object browserId)
        {
            this.browserId = browserId;
        }

        public void SetStarInfo(object starInfo)
        {
            this.starInfo = starInfo;
        }

        public Cef_DataProvider CreateDataProvider()
        {
            // 工作台、容器用各自的数据驱动
            string id = browserId?.ToString();
            // The workbench id selects WorkbenchDataProvider and the container id selects
            // ContainerDataProvider; any other id gets a BrowserDataProvider built from the raw
            // id.
            Cef_DataProvider provider = id == SuperBrowserShared.Browser.WorkbenchDataProvider.GetWorkbenchId() ? new SuperBrowserShared.Browser.WorkbenchDataProvider()
                : id == SuperBrowserShared.Browser.ContainerDataProvider.GetContainerId() ? new SuperBrowserShared.Browser.ContainerDataProvider() : new SuperBrowserShared.Browser.BrowserDataProvider(browserId);
            // The fields are copied after construction, so constructors see none of these values.
            provider.BrowserIdData = browserId;
            provider.RunType = RunType;
            provider.StarInfo = starInfo;
            provider.WorkingArea = WorkingArea;
            provider.BrowserType = BrowserType;
            return provider;
        }

        public static string GetAssemblyName()
        {
            // Returns the simple name of the assembly that contains REBundle.
            return typeof(REBundle).Assembly.GetName().Name;
        }
    }
}
