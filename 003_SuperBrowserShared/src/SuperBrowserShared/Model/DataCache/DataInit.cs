/*
 * Keeps one instance per key in a static dictionary, separate for each T. The create function runs
 * only on a miss. If create has already stored an entry for that key, that entry is kept and
 * returned.
 */
using System;
using System.Collections.Generic;

namespace SuperBrowserShared.Model.DataCache
{
    public class DataInit<T>
    {
        private static Dictionary<string, T> cacheDic = new Dictionary<string, T>();
        protected static T LoadCache(string cacheKey, Func<T> create)
        {
            if (cacheDic.ContainsKey(cacheKey))
                return cacheDic[cacheKey];
            T browserTemplates = create();
            if (cacheDic.ContainsKey(cacheKey) == false)
            {
                cacheDic[cacheKey] = browserTemplates;
            }
            return cacheDic[cacheKey];
        }
    }
}
