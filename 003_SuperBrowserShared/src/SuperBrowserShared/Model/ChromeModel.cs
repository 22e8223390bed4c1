namespace SuperBrowserShared.Model
{
    /// <summary>
    /// A browser profile of the Chrome kind whose history BrowserHistoryModel loads; no data provider in the
    /// build is one yet.
    /// </summary>
    public class ChromeModel
    {
    }
}
