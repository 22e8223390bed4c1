using System.Collections.Generic;
using SuperBrowserCommonShared.Browser;
using SuperBrowserShared.Model;

namespace SuperBrowserShared.Browser
{
    /// <summary>
    /// A browser's data provider: the profile's folders and client data (Cef_DataProvider) and the launch steps
    /// the kinds of browser (profile, workbench, container) fill in.
    /// </summary>
    public abstract class BrowserDataProviderBase : Cef_DataProvider, IBrowserDataProviderbase
    {
        public StarBrowseInfo PrepareStartInfo(StarBrowseInfo info)
        {
            return SetStartBrowserInfo(info) ?? info;
        }

        protected virtual StarBrowseInfo SetStartBrowserInfo(StarBrowseInfo info)
        {
            return info;
        }

        public virtual bool InitData(BrowserTaskInfo taskInfo)
        {
            return true;
        }

        public virtual void InitOtherConfig(BrowserTaskInfo taskInfo)
        {
        }

        public virtual List<string> GetBuiltinPluginPaths()
        {
            return new List<string>();
        }

        public virtual bool GetPluginInstalled(string pluginid)
        {
            return false;
        }

        public virtual void OnBrowserStartSuccess()
        {
        }

        public virtual void OnBrowserDispose(int exitedState)
        {
        }
    }
}
