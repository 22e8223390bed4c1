using System;
using System.Diagnostics;
using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Model.Push
{
    /// <summary>
    /// 推送数据：requestType 加上数据体；注册到 PushModel 后，收到同名事件时交给 action
    /// </summary>
    public class PushDataBase<T> : IPushObject where T : PushDataBase<T>
    {
        protected string requestType;
        protected bool isLisenRecv;
        protected JObject data = new JObject();
        private readonly Action<JObject> action;

        /// <summary>
        /// Without a request type, GetEventName and ToJSON carry null.
        /// </summary>
        public PushDataBase() { }

        public PushDataBase(string requestType, bool isLisenRecv = false)
        {
            this.requestType = requestType;
            this.isLisenRecv = isLisenRecv;
        }

        /// <summary>
        /// Giving an action also marks the object as listening for received events.
        /// </summary>
        public PushDataBase(string requestType, Action<JObject> action) : this(requestType, true)
        {
            this.action = action;
        }

        public PushDataBase(string requestType, JObject data, Action<JObject> action, bool isLisenRecv) : this(requestType, isLisenRecv)
        {
            // Null data is replaced with an empty object, so ToJSON can always clone it.
            this.data = data ?? new JObject();
            this.action = action;
        }

        public string GetEventName()
        {
            return requestType;
        }

        public virtual void handlePushEvent(JObject data)
        {
            // Without an action this does nothing, unless a subclass overrides it.
            action?.Invoke(data);
        }

        /// <summary>
        /// The whole JSON becomes the data (its requestType included).
        /// </summary>
        public void loadFromJson(JObject json)
        {
            // The data is a deep copy, so later edits to json do not reach it. Unlike initData,
            // this keeps json's requestType.
            data = (JObject)json.DeepClone();
        }

        /// <summary>
        /// The fields besides requestType become the data.
        /// </summary>
        public void initData(JObject json)
        {
            data = (JObject)json.DeepClone();
            data.Remove("requestType");
        }

        public JObject ToJSON()
        {
            var json = (JObject)data.DeepClone();
            // This object's requestType is written last, so it replaces any requestType the data
            // holds.
            json["requestType"] = requestType;
            return json;
        }

        protected static void ERR(string format, params object[] args)
        {
            // Braces in format must be balanced, or string.Format throws FormatException.
            Trace.WriteLine(string.Format(format, args));
        }
    }
}
