using System.IO;
using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Config
{
    /// <summary>
    /// A config file read as JSON; ConfigInfo is null when the file is missing or empty.
    /// </summary>
    public class ConfigStorge
    {
        public const string CONFIG_FILE_TYPE = ".bak";

        public const string CONFIG_FILE_TYPE_TM_LATEST = ".latest";

        public JObject ConfigInfo { get; }

        public ConfigStorge(string fileName)
        {
            string text = File.Exists(fileName) ? File.ReadAllText(fileName) : "";
            ConfigInfo = string.IsNullOrWhiteSpace(text) ? null : JObject.Parse(text);
        }
    }
}
