using System.Collections.Generic;
using SuperBrowserCommonShared.Browser;
using SuperBrowserShared.Model;

namespace SuperBrowserShared.Browser
{
    /// <summary>
    /// What the browser manager asks of a data provider around a launch (BrowserClassifyUtil): the start info,
    /// the data (the built-in plugins, whose folders the browser loads) and the start and exit events.
    /// </summary>
    public interface IBrowserDataProviderbase
    {
        StarBrowseInfo PrepareStartInfo(StarBrowseInfo info);
        bool InitData(BrowserTaskInfo taskInfo);
        void InitOtherConfig(BrowserTaskInfo taskInfo);
        List<string> GetBuiltinPluginPaths();
        bool GetPluginInstalled(string pluginid);
        void OnBrowserStartSuccess();
        void OnBrowserDispose(int exitedState);
    }
}
