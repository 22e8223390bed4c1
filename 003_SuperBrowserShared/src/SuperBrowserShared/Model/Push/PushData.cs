/*
 * Defines the concrete push listener and message type. Each constructor passes its event name,
 * optional JSON data, optional handler callback and isLisenRecv flag unchanged to
 * PushDataBase<PushData>, and adds no behavior of its own.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Model.Push
{
    public class PushData : PushDataBase<PushData>
    {
        public PushData() : base() { }
        public PushData(string requestType,bool isLisenRecv = false):base(requestType, isLisenRecv) {

        }
        public PushData(string requestType, Action<Newtonsoft.Json.Linq.JObject> action) : base(requestType, action)
        {

        }
        public PushData(string requestType, JObject data, Action<JObject> action, bool isLisenRecv) : base(requestType, data, action, isLisenRecv)
        {
        }
    }
}
