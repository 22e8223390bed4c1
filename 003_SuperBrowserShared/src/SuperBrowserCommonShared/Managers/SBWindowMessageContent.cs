using System.Collections;
using Newtonsoft.Json.Linq;

namespace SuperBrowserCommonShared.Managers
{
    /// <summary>
    /// 窗口消息的内容：动作、信息与附加项
    /// </summary>
    public class SBWindowMessageContent
    {
        public SBWindowMessageAction Action { get; private set; }
        public object Info { get; private set; }
        public Hashtable Extra { get; private set; }

        public static SBWindowMessageContent Create(SBWindowMessageAction action, object info, Hashtable extra = null)
        {
            // Extra is never null, so ToJObject can serialize it without a check.
            return new SBWindowMessageContent { Action = action, Info = info, Extra = extra ?? new Hashtable() };
        }

        public JObject ToJObject()
        {
            // A null Info goes out as JSON null; any other value is converted by
            // JToken.FromObject.
            return new JObject { { "action", Action.ToString() }, { "info", Info == null ? null : JToken.FromObject(Info) }, { "extra", JToken.FromObject(Extra) } };
        }
    }
}
