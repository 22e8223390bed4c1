namespace SuperBrowserShared
{
    public static class UtilBoot
    {
        /// <summary>
        /// Whether ServerApiConfig may probe its addresses for speed; nothing here forbids it.
        /// </summary>
        public static bool TestThreadSpeedAllowed()
        {
            return true;
        }
    }
}
