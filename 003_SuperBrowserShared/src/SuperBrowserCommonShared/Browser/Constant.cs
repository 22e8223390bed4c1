namespace SuperBrowserCommonShared.Browser
{
    /// <summary>
    /// 常量
    /// </summary>
    public static class Constant
    {
        /// <summary>
        /// 心跳超时时间:心跳时间+检查时间+网络波动时间
        /// </summary>
        public const int HEART_BEAT_TIME_OUT = 180000;
        /// <summary> 心跳检查时间间隔 </summary>
        public const int HEART_BEAT_CHECK = 5000;
        /// <summary> 心跳时间间隔 </summary>
        public const int HEART_BEAT_SPAN = 0;
        /// <summary> 浏览器API 心跳时间间隔 </summary>
        public const int STORE_API_HEARTBEAT_SPAN = 600000;
    }
}
