namespace SuperBrowserShared.Model
{
    public static class UrlTagUtil
    {
        /// <summary>
        /// The address-bar item that lets the gateway follow the system setting.
        /// </summary>
        public const string PROXY_GATEWAY_AUTO = "gateway://auto";
    }
}
