/*
 * Supplies browser data for the fixed container with constant answers. It has no launcher page URL
 * and no injected script info. Cookie setup, preference setup and IPC hooks all return true
 * without reading their arguments.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using SuperBrowserShared.Model;
using SuperBrowserShared.Util;
using System;


namespace SuperBrowserShared.Browser
{
  public class ContainerDataProvider : WorkbenchDataProvider
    , IBrowserDataProvider, IBrowserDataProviderbase, SuperBrowserShared.Model.IUserObserver
    {
        private static readonly string TAG = "BrowserContainerDataProvider";

    // 容器的固定标识（BrowserManagerModel.OpenContainer）
    public static string GetContainerId()
    {
      return "-3";
    }

    /// <summary>
    /// Null here means the container has no launcher page of its own.
    /// </summary>
    public override string LauncherPageUrl
    {
      get
      {
        return null;
      }
    }

    /// <summary>
    /// Set once per instance from the static GetContainerId at construction, so it holds "-3".
    /// </summary>
    private readonly string cad = GetContainerId();
    public JObject GetInjectJsInfo()
    {
      return null;
    }
    JArray sysCookie;
    public bool InitCookiesInfo(BrowserTaskInfo taskInfo)
    {
      return true;
    }
    private JArray CreateSysCookieArr(string url)
    {
      return null;
    }
  public bool OnWebIPCPageStarted(JObject msgJsonData)
  {
    return true;
  }
  public bool InitPreferences(BrowserTaskInfo taskInfo)
  {
    return true;
  }
  /// <summary>
  /// Returns true without ever invoking callBack, so no reply goes back through it.
  /// </summary>
  public bool OnWebIPCMessage(JObject msgInfo, Action<int, JToken> callBack)
  {
    return true;
  }
  }
}
