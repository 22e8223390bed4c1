/*
 * Describes one plugin entry from the downloaded JSON list, mapping its snake_case keys onto
 * properties; Position may hold several slot numbers, and IsVisable stays true when the key is
 * absent.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SuperBrowserShared.Model.Plugin
{
  public class PluginInfo
  {
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("direction")]
    public int Direction { get; set; }

    [JsonProperty("order_number")]
    public int OrderNumber { get; set; }

    [JsonProperty("position")]
    public List<int> Position { get; set; }

    [JsonProperty("zip_url")]
    public string ZipUrl { get; set; }

    [JsonProperty("is_must")]
    public int IsMust { get; set; }

    [JsonProperty("is_visable")]
    public bool IsVisable { get; set; } = true;
  }
}
