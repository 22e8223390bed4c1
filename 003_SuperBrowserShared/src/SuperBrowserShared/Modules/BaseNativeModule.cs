using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Modules
{
    /// <summary>
    /// A module that the browser host (CEF) registers under Name; pages call its [NativeMethod]s and
    /// get their results through an IPromise. The host hands in the page's callbacks and its app.
    /// </summary>
    public abstract class BaseNativeModule
    {
        public abstract string Name { get; }

        /// <summary>Calls the page's JS callbacks; set by the host when it registers the module.</summary>
        public IJSCallback Callback { get; set { field = value; JsbHttpUtil.Page = value; } }

        /// <summary>The host's browser app with its remote peers; set by the host when it registers the module.</summary>
        public CEFApp CEFApp { get; set; }

        /// <summary>Resolves the page's promise with {"type": tag, "data": value} and the extra properties; logs it unless isDebugLog is false.</summary>
        protected void CallPromiseResolve(IPromise promise, string tag, object value, object extendPropertyForJsValue = null, bool isDebugLog = true)
        {
            var result = new JObject { ["type"] = tag, ["data"] = value == null ? JValue.CreateNull() : JToken.FromObject(value) };
            if (extendPropertyForJsValue != null)
                result.Merge(JObject.FromObject(extendPropertyForJsValue));
            if (isDebugLog)
                Logger.Info(Name + ": " + result.ToString(Formatting.None));
            promise.Resolve(result);
        }

        /// <summary>Calls the page's JS callback of that name.</summary>
        protected void CallJsMethod(string name)
        {
            Callback?.CallJSCallback(name, new JObject(), null);
        }
    }
}
