/*
 * Keeps, for each browser key, a set of cache items keyed by CacheType name and stores them as one
 * JSON file under AppSetting.FrameCache. Load encrypts the key, keeps one instance per encrypted
 * key through DataInit, and either reads the file or starts empty. Every loaded item gets Save as
 * its callback, so a change to any item rewrites the whole file. RequestItemParms builds the
 * outgoing request from this data, and SetData applies a response to the existing items.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace SuperBrowserShared.Model.DataCache
{
    [JsonObject(MemberSerialization.OptIn)]
    public class BrowserCache: DataInit<BrowserCache>
    {
        /// <summary>
        /// Encrypted key, used both as the memo key and as the cache file name; it is not
        /// serialized.
        /// </summary>
        private string cacheKey;

        [JsonProperty]
        public Dictionary<string, CacheItem> cacheItems;

        /// <summary>
        /// Creates and stores an empty item named after the enum value on first access, so the
        /// getter never returns null.
        /// </summary>
        public CacheItem this[CacheType type]
        {
            get
            {
                string key = type.ToString();
                if (!cacheItems.ContainsKey(key))
                    cacheItems[key] = new CacheItem()
                    {
                        type = type,
                        name = key
                    };
                return cacheItems[key];
            }
        }

        public JArray RequestItemParms(IBrowserDataProvider dataProvider)
        {
            // 请求 JSON 信息
            JArray array = new JArray();

            // The provider's settings are merged over the serialized cache. Both tokens must be
            // JSON objects, because the loop casts each one to JObject.
            JToken[] tokens = new JToken[]
            {
                JToken.Parse(JsonConvert.SerializeObject(this)),
                dataProvider.GetBrowserSettingInfo()
            };

            JObject merged = new JObject();
            foreach (JObject token in tokens)
                merged.Merge(token);
            array.Add(merged);
            return array;
        }
        /// <summary>
        /// Only the first array element is read. A key gets the incoming value only if it is
        /// already in cacheItems. For example, an incoming {"core":…,"x":…} with only core cached
        /// updates core alone. Each entry is then rebuilt as a new CacheItem.
        /// </summary>
        public void SetData(JArray array)
        {
            if (array.Count == 0)
                return;
            JObject data = (JObject)array[0];

            JObject selfData = (JObject)JToken.FromObject(this.cacheItems);

            foreach (var item in cacheItems)
            {
                String key = item.Key;
                if (data.ContainsKey(item.Key) && selfData.ContainsKey(item.Key))
                    selfData[key] = data[key];
            }

            foreach (var item in selfData)
            {
                var key = item.Key;

                if (key == "core")
                {
                    cacheItems[key] = JsonConvert.DeserializeObject<CacheItem>(
                        item.Value.ToString()
                    );
                    continue;
                }

                cacheItems[key] = JsonConvert.DeserializeObject<CacheItem>(
                    item.Value.ToString()
                );
            }
            return;
        }

        /// <summary>
        /// Creates the cache directory when it is missing and returns
        /// &lt;FrameCache&gt;/&lt;browserid&gt;.json.
        /// </summary>
        private static string GetLocalCacheFile(object browserid)
        {
            var local = SuperBrowserShared.Common.AppSetting.FrameCache;
            if (!Directory.Exists(local))
            {
                Directory.CreateDirectory(local);
            }
            var file = Path.Combine(local, $"{browserid}.json");
            return file;
        }
        /// <summary>
        /// Hashes data plus "_Browser" with MD5, joins the hash bytes as decimal numbers (0x0A
        /// becomes "10"), hashes that text again and returns 32 lowercase hex characters.
        /// </summary>
        static string GetEncryptKey(object data)
        {
            var text = data + "_Browser";
            var bytes = Encoding.UTF8.GetBytes(text);
            using (var md5 = MD5.Create())
            {
                var encompty = md5.ComputeHash(bytes);
                var stext = encompty.Select(t => t.ToString()).ToArray();
                text = string.Join("", stext);
                byte[] bent = Encoding.UTF8.GetBytes(text);
                var result = md5.ComputeHash(bent);
                text = BitConverter.ToString(result);
                text = text.Replace("-", "").ToLower();
            }
            return text;
        }

        // the only constructor, so the JSON reader (Load) uses it too
        [JsonConstructor]
        private BrowserCache(string cacheKey)
        {
            this.cacheKey = cacheKey;
            // When the JSON reader calls this constructor, the items are filled in afterwards, so
            // Load sets cacheKey and calls SetSaveEvent again on the result.
            this.cacheItems = this.cacheItems ?? new Dictionary<string, CacheItem>();

            SetSaveEvent();
        }

        public void Clear()
        {
            foreach (var item in this.cacheItems)
            {
                item.Value.Clear();
            }
        }

        private void SetSaveEvent()
        {
            foreach (var item in this.cacheItems)
            {
                var data = item.Value;
                data.SetSaveCallBack(Save);
            }
        }

        /// <summary>
        /// Serializes the cache, replaces the placeholder text with the file path and overwrites
        /// the file.
        /// </summary>
        public void Save()
        {
            String text = JsonConvert.SerializeObject(this);

            var file = GetLocalCacheFile(this.cacheKey);
            text = text.Replace("######cache_file@@@@@@", file);
            File.WriteAllText(file, text);
        }
        public static BrowserCache Load(string cacheKey)
        {
            // The key is encrypted first, so both memoization and the file name use the encrypted
            // form.
            cacheKey = new SuperBrowserShared.Common.LocalDataEncrypt().Encrypt(cacheKey);
            return LoadCache(cacheKey, () =>
            {
                var file1 = GetLocalCacheFile(cacheKey);
                if (File.Exists(file1) == false)
                {
                    return new BrowserCache(cacheKey);
                }
                String text = File.ReadAllText(file1);

                // Any failure while parsing falls through to an empty cache, just as a missing
                // file does.
                try
                {
                    text = text.Replace(file1, "######cache_file@@@@@@");

                    var result = JsonConvert.DeserializeObject<BrowserCache>(text);

                    // The core entry gets the real file path when it was stored or when DbUtil
                    // finds a record for the key; the indexer creates the entry if it is absent.
                    var corep = result.cacheItems.ContainsKey("core");
                    if (corep == false)
                    {
                        corep = DbUtil.FindBrowserItem(cacheKey) != null;
                    }

                    if (corep)
                    {
                        result[CacheType.core].cache_file = file1;
                    }

                    result.cacheKey = cacheKey;
                    result.SetSaveEvent();
                    return result;
                }
                catch (Exception)
                {
                }
                return new BrowserCache (cacheKey);
            });
        }
    }
}
