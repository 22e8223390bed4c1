namespace SuperBrowserShared.Model
{
    /// <summary>
    /// A browser profile of the Firefox kind whose history BrowserHistoryModel loads; no data provider in the
    /// build is one yet.
    /// </summary>
    public class FireFoxModel
    {
    }
}
