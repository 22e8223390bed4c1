namespace SuperBrowserShared
{
    public static class PublicConfig
    {
        /// <summary>
        /// The program was started to serve the web driver (/runwebdriver).
        /// </summary>
        public static bool IsRunWebDriver { get; set; }
    }
}
