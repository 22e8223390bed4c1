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
        public IJSCallback Callback { get; set; }

        /// <summary>The host's browser app with its remote peers; set by the host when it registers the module.</summary>
        public CEFApp CEFApp { get; set; }
    }
}
