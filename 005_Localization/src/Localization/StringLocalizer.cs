/*
 * Wraps a translation dictionary and returns the translation for a key, or the key itself when the
 * dictionary has no entry for it.
 */
using System.Collections.Generic;

namespace Localization
{
    class StringLocalizer
    {
        

        private object lansKey;
        private Dictionary<string, string> stringMap;

        public StringLocalizer(string key, Dictionary<string, string> dict)
        {
            this.lansKey = key;
            this.stringMap = dict;
        }

        public string GetString(string key)
        {
            return this.stringMap.ContainsKey(key) ? this.stringMap[key] : key;
        }
    }
}
