namespace SuperBrowserCommonShared.Browser
{
    /// <summary>
    /// The data of one browser started through the CEF/Chromium core (made by REBundle).
    /// </summary>
    public class Cef_DataProvider : IBrowserDataProvider
    {
        public object BrowserIdData;
        public int RunType;
        public object StarInfo;
        public System.Drawing.Rectangle WorkingArea;
        public int BrowserType;

        public BrowserProgress.BrowserProfile Profile { get; set; }

        public BrowserDebugInfo aBh { get; } = new BrowserDebugInfo();

        public string BrowserId => Profile?.BrowserId ?? BrowserIdData?.ToString();

        public string GetBrowserCPDataTag()
        {
            return $"{BrowserId}_{Profile?.Duplicate}";
        }

        // 退出时保留的 cookie 名：启动设置里未给出则无
        public System.Collections.Generic.List<string> GetCookieKeys(int exitedState, int sessionCookieExpired)
        {
            return new System.Collections.Generic.List<string>();
        }
    }
}
