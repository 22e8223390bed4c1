using Newtonsoft.Json.Linq;

namespace SuperBrowserShared.Modules
{
    /// <summary>
    /// The host's way to call a page's JS callback by name with data.
    /// </summary>
    public interface IJSCallback
    {
        void CallJSCallback(string name, JObject data, IPromise promise);
    }
}
