namespace SuperBrowserShared.Helper
{
    /// <summary>
    /// The model layer's log tags.
    /// </summary>
    public static class Application
    {
        public static class TAG
        {
            public static object GetTAG(string name) => name;
        }
    }
}
