namespace SuperBrowserCommonShared
{
    /// <summary>
    /// 时间单位常量
    /// </summary>
    public static class TimeUnits
    {
        /// <summary>
        /// 一秒的毫秒数
        /// </summary>
        public const int MillisecondsPerSecond = 1000;
    }
}
