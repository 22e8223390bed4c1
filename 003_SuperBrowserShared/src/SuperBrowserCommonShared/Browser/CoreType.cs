namespace SuperBrowserCommonShared.Browser
{
    /// <summary>
    /// 浏览器内核类型（按整数存入 globalSetting.browserCoreVersion）
    /// </summary>
    public enum CoreType
    {
        /// <summary>
        /// Stored as integers, so members must not be reordered. CHROME is 4 and STARCORE_W32 is
        /// 10.
        /// </summary>
        Undefined = 0,
        Blink,
        FireFox,
        Safari,
        CHROME,
        GOOGLE,
        SAFARI,
        SUPPERCORE,
        GLOBALSHOP,
        STARCORE_X,
        STARCORE_W32,
    }
}
