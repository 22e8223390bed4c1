namespace UILanguage
{
    /// <summary>
    /// 介面語言
    /// </summary>
    public enum LanEnum
    {
        /// <summary>
        /// No explicit values, so reordering changes each member's number.
        /// </summary>
        zh_CN,
        en_US,
        zh_TW,
        ja_JP,
        es_LA,
        pt_BR,
        ru_RU,
        vi_VN,
    }
}
