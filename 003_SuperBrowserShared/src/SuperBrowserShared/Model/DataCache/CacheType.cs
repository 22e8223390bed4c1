namespace SuperBrowserShared.Model.DataCache
{
    /// <summary>
    /// Kinds of item in a browser's cache file; the item's key is the name.
    /// </summary>
    public enum CacheType
    {
        core,
    }
}
