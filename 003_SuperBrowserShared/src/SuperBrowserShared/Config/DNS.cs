namespace SuperBrowserShared.Config
{
    public static class DNS
    {
        /// <summary>
        /// The address with its host resolved by the client's own DNS; this client keeps none, so
        /// the address stays as it is.
        /// </summary>
        public static string GetUrl(string url)
        {
            return url;
        }
    }
}
