/*
 * Keeps a process-wide, static catalog of built-in browser plugins that is loaded from a remote
 * JSON list. Init downloads the list from the current plugin update URL, keeps the parsed entries,
 * and rebuilds a name-to-zip-URL map from them. The query methods filter those entries by IsMust
 * code, Position value or visibility. They emit each matching name only if it is still in the map
 * and null otherwise, so Init must succeed before they return names.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SuperBrowserCommonShared.Browser;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Runtime.CompilerServices;

namespace SuperBrowserShared.Model.Plugin
{
  public class PluginConfig
  {
    /// <summary>
    /// Maps plugin name to zip URL. Init rebuilds it, Reset empties it, and the name-returning
    /// queries check membership here.
    /// </summary>
    private static ConcurrentDictionary<string, string> zipUrlMap = new ConcurrentDictionary<string, string>();
    /// <summary>
    /// Holds the entries from the last successful download. Reset leaves this list intact, so after
    /// Reset each query still returns one slot per matching entry, but every slot is null.
    /// </summary>
    private static List<PluginInfo> pluginInfos = new List<PluginInfo>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void Init()
    {
      // 内置插件列表（PluginInfo 的 JSON 数组）取自插件更新地址
      string url = NetControlInfoCollectionModel.Instance.GetCurUpdateUrl((int) NetworkConst.TcpType.KErrorRepairPluginUpdata);
      // With no update URL, nothing is fetched and the previous list and map stay as they were.
      if (url == null)
        return;
      try
      {
        using (var client = new System.Net.WebClient())
          pluginInfos = JsonConvert.DeserializeObject<List<PluginInfo>>(client.DownloadString(url + "?download=plugin_list.json")) ?? new List<PluginInfo>();
        // Clearing before refilling drops names from an earlier load. If two entries share a name,
        // the later entry's ZipUrl wins.
        Reset();
        foreach (PluginInfo info in pluginInfos)
          zipUrlMap[info.Name] = info.ZipUrl;
      }
      catch (Exception ex)
      {
        // Failures are only logged. If the download or parse throws, the old list and map survive
        // unchanged.
        LogUtil.DebugWriteException(ex);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void Reset()
    {
      zipUrlMap.Clear();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetPluginUrl(string name)
    {
      return !zipUrlMap.ContainsKey(name) ? null : zipUrlMap[name];
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static List<string> GetAllBuiltinPlugInList()
    {
      // The order follows the dictionary's enumeration, not the order of the JSON list.
      return zipUrlMap.Select(pair => pair.Key).ToList<string>();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static List<string> GetHidenPlugInList()
    {
      // Entries that omit is_visable default to true, so only an explicit false makes an entry
      // hidden.
      return pluginInfos.Where(t => !t.IsVisable).Select(t => !zipUrlMap.ContainsKey(t.Name) ? null : t.Name).ToList<string>();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static List<string> GetWorkbenchPlugInList()
    {
      return pluginInfos.Where(t => t.IsMust == 4)
        .Select(t => !zipUrlMap.ContainsKey(t.Name) ? null : t.Name).ToList<string>();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetLoginExtensionName()
    {
      return pluginInfos.Where(t => t.IsMust == 5)
        .Select(t => !zipUrlMap.ContainsKey(t.Name) ? null : t.Name).FirstOrDefault<string>();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static List<string> GetEssentialBuiltinPlugInList(
      IBrowserDataProvider dataProvider)
    {
      // The equality test flips the filter. When EssentialEdit is true it keeps entries whose
      // Position contains 1; when false it keeps the rest. For example, Position [1,2] is included
      // only when EssentialEdit is true.
      return pluginInfos.Where(t => ((IEnumerable<int>) t.Position).Contains(1) == dataProvider.EssentialEdit).Select(t => !zipUrlMap.ContainsKey(t.Name) ? null : t.Name).ToList<string>();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static List<string> GetSidebarBuiltinPlugInList()
    {
      return pluginInfos.Where(t =>
        ((IEnumerable<int>) t.Position).Contains(2))
        .Select(t => !zipUrlMap.ContainsKey(t.Name) ? null : t.Name).ToList<string>();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static List<string> GetSidebarBottomBuiltinPlugInList()
    {
      return pluginInfos.Where(t =>
        ((IEnumerable<int>) t.Position).Contains(3)).Select(t => !zipUrlMap.ContainsKey(t.Name) ? null : t.Name).ToList<string>();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static List<string> GetNormalPlugInList()
    {
      return pluginInfos.Where(t => t.IsMust == 0)
        .Select(t => !zipUrlMap.ContainsKey(t.Name) ? null : t.Name).ToList<string>();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static List<string> GetWebDriverNormalPlugInList()
    {
      // Accepts IsMust 0, 1, 2, 3 and 5, so entries with 4, the workbench code, and any other
      // value are left out.
      return pluginInfos.Where(t => t.IsMust == 0 || t.IsMust == 1 || t.IsMust == 2 || (t.IsMust == 3 || t.IsMust == 5))
        .Select(t => zipUrlMap.ContainsKey(t.Name) ? t.Name : null).ToList<string>();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public PluginConfig()
    {
    }
  }
}
