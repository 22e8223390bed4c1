using SuperBrowserCommonShared.Browser;

namespace RaltaTiaCommonShared.Browser
{
    /// <summary>
    /// A ZalteVo profile browser as its observers see it.
    /// </summary>
    public interface IBrowserDataProvider
    {
        string BrowserId { get; }

        CoreType CoreType { get; }
    }
}
