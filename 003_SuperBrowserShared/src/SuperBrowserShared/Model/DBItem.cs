/*
 * Holds one record: a nullable integer ID, a group key, a Json.NET object and a string.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace SuperBrowserShared.Model
{
    public class DBItem
    {
        public int? ID { get; set; }
        public string GroupKey { get; set; }
        public JObject Data { get; set; }
        public string DataString { get; set; }
    }
}
