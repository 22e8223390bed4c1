/*
 * One cached entry holds its type, name, signature, JSON payload and flags, plus a save callback
 * supplied by the owning BrowserCache. Clear, SetData and SetValue each invoke that callback, so
 * every change made through them rewrites the cache file. The callback is private, so it stays out
 * of the JSON.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperBrowserCommonShared.Browser;
using System;

namespace SuperBrowserShared.Model.DataCache
{
    [JsonObject(MemberSerialization.OptOut)]
    public class CacheItem
    {
        public CacheType type;
        public string name;
        private string _cache_file;
        private string _sign;
        public bool is_update;
        public bool is_request;
        private JToken _data;
        private Action saveCallBack;

        public string cache_file
        {
            get => _cache_file;
            set => _cache_file = value;
        }

        public string sign
        {
            get => _sign;
            set => _sign = value;
        }

        public JToken data
        {
            get => _data;
            set => _data = value;
        }

        public void SetSaveCallBack(Action action)
        {
            this.saveCallBack = action;
        }
        void CallSave()
        {
            if (null != this.saveCallBack)
            {
                this.saveCallBack();
            }
        }
        /// <summary>
        /// 个人配置项
        /// </summary>
        [JsonIgnore]
        public JObject RequestParms
        {
            get
            {
                // With no payload there is nothing to send, so null is returned.
                if (this.data == null)
                    return null;

                // An object payload is merged beside item_type and sign; any other token goes
                // under the item's name. For example, name core and data [1,2] give {item_type,
                // sign, core:[1,2]}.
                JObject parms = new JObject
                {
                    new JProperty("item_type", this.type.ToString()),
                    new JProperty("sign", sign),
                };

                JObject data = this.data as JObject;
                if (data != null)
                    parms.Merge(data);
                else
                    parms.Add(this.name, this.data);
                return parms;
            }
        }

        public void Clear()
        {
            _sign = null;
            _data = null;
            CallSave();
        }
        public void SetData(JObject data)
        {
            this._data = data;
            // The argument must be non-null; an empty or missing sign keeps the previous one.
            String sign = data.Value<string>("sign");
            if (!String.IsNullOrEmpty(sign))
                _sign = sign;
            CallSave();
        }

        public T Value<T>(string propertyName, T defaultValue)
        {
            // Falls back to defaultValue when the payload is not a JSON object or lacks the
            // property.
            JObject data = _data as JObject;
            return (data != null &&
                data.ContainsKey(propertyName)) ?
                data.Value<T>(propertyName) : defaultValue;
        }
        public void SetValue<T>(string propertyName, T defaultValue)
        {
            // A null payload becomes an empty object before the value is stored.
            _data = _data ?? new JObject();
            JObject data = _data as JObject;
            data[propertyName] = JToken.FromObject(defaultValue);
            CallSave();
        }
    }
}
