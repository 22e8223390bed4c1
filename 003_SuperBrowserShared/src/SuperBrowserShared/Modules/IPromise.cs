namespace SuperBrowserShared.Modules
{
    /// <summary>
    /// The page's pending promise of a [NativeMethod] call; the host hands it in as the last argument.
    /// </summary>
    public interface IPromise
    {
        void Resolve(object value);

        void Reject(string message);

        void Reject(int code, string message);
    }

    public static class PromiseExtensions
    {
        /// <summary>Resolves the promise with no value.</summary>
        public static void Resolve(this IPromise promise)
        {
            promise.Resolve(null);
        }
    }
}
