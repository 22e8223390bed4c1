using System;

namespace SuperBrowserShared.Network
{
    /// <summary>
    /// Tells listeners of each request that the server answered with success.
    /// </summary>
    public static class Notifier
    {
        public static event Action<IHttpDecorator, string, string, string> Notified;

        public static void notify(IHttpDecorator httpDecorator, string method, string url, string postData)
        {
            Notified?.Invoke(httpDecorator, method, url, postData);
        }
    }
}
