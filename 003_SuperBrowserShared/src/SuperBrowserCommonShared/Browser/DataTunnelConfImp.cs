using Newtonsoft.Json.Linq;

namespace SuperBrowserCommonShared.Browser
{
    /// <summary>
    /// A browser's data tunnel settings (its start info's globalSetting): GetValue(key, subKey, shard, item) reads
    /// [key][subKey][item] ("" and null levels are skipped) as text; the shard names the client they belong to.
    /// </summary>
    public class DataTunnelConfImp
    {
        private readonly JObject data;

        public DataTunnelConfImp(JObject data)
        {
            this.data = data;
        }

        public string GetValue(string key, string subKey, string clientShardId, string item = null)
        {
            JToken token = data?[key];
            if (!string.IsNullOrEmpty(subKey))
                token = token?[subKey];
            if (!string.IsNullOrEmpty(item))
                token = token?[item];
            return token == null ? null : token.Type == JTokenType.String ? token.ToString() : token.ToString(Newtonsoft.Json.Formatting.None);
        }
    }
}
