namespace UIShared
{
    /// <summary>
    /// 通知沒有主按鈕時用的主按鈕設定
    /// </summary>
    public class RuleAppSettings
    {
        public static RuleAppSettings Instance { get; } = new RuleAppSettings();

        /// <summary>
        /// All three are null until something sets them.
        /// </summary>
        public string PrimaryCallback { get; set; }
        public string PrimaryName { get; set; }
        public string PrimaryColor { get; set; }
    }
}
