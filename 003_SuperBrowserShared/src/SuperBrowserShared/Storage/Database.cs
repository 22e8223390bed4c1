using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperBrowserShared.Network;

namespace SuperBrowserShared.Storage
{
    /// <summary>
    /// A named table of Entity rows (Tag, Value), kept as JSON in the config folder. ExecObject runs
    /// the two statements its callers send: "select * from Entity where Tag='…'" (answers
    /// {"Data":[rows]}, or null when none matches) and "delete from Entity where Tag='…'".
    /// </summary>
    public class Database : IDisposable
    {
        private readonly string path;
        private readonly JArray rows;

        public Database(string name, bool create)
        {
            path = Path.Combine(Network.Global.CONFIGPATH, name + ".json");
            rows = File.Exists(path) ? JArray.Parse(File.ReadAllText(path)) : new JArray();
        }

        public object ExecObject(string sql, object parameters = null, bool query = true)
        {
            Match match = Regex.Match(sql, @"^\s*(select \* from|delete from) Entity where Tag='((?:[^']|'')*)';?\s*$", RegexOptions.IgnoreCase);
            if (!match.Success)
                throw new NotSupportedException(sql);
            string tag = match.Groups[2].Value.Replace("''", "'");
            var found = rows.Where(row => (string)row["Tag"] == tag).ToList();
            if (match.Groups[1].Value.StartsWith("select", StringComparison.OrdinalIgnoreCase))
                return found.Count == 0 ? null : new JObject { { "Data", new JArray(found) } };
            found.ForEach(row => row.Remove());
            Save();
            return null;
        }

        public void SetValue(string tag, string value)
        {
            rows.Add(new JObject { { "Tag", tag }, { "Value", value } });
            Save();
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, rows.ToString(Formatting.None));
        }

        public void Dispose()
        {
        }
    }
}
