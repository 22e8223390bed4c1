using System;
using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Config
{
    /// <summary>
    /// Names the property a merged value is written under (index, old token, new token).
    /// </summary>
    public class OnMergeComparator
    {
        public Func<int, JToken, JToken, string> OnMerge;
    }
}
