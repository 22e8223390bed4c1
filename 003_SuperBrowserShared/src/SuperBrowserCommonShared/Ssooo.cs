namespace SuperBrowserCommonShared
{
    /// <summary>
    /// 时间单位常量
    /// </summary>
    public static class Ssooo
    {
        /// <summary>
        /// 一秒的毫秒数
        /// </summary>
        public const int kC = 1000;
    }
}
