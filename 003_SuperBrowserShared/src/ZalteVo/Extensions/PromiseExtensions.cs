using SuperBrowserShared.Modules;

namespace ZalteVo.Extensions
{
    public static class PromiseExtensions
    {
        /// <summary>Settles the page's promise with the value (ZalteVo's name for Resolve).</summary>
        public static void SetResult(this IPromise promise, object value)
        {
            promise.Resolve(value);
        }
    }
}
