using System.Linq;
using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Config
{
    public static class JsonAllValue
    {
        /// <summary>
        /// Writes every property of newValue into oldValue, under the name the comparator gives.
        /// </summary>
        public static void Merge(JObject oldValue, JObject newValue, OnMergeComparator comparator)
        {
            int index = 0;
            foreach (JProperty property in newValue.Properties().ToList())
                oldValue[comparator.OnMerge(index++, oldValue[property.Name], property.Value) ?? property.Name] = property.Value.DeepClone();
        }
    }
}
