namespace NoticeUI
{
    /// <summary>
    /// 取介面文字
    /// </summary>
    public static class LanguageHelper
    {
        /// <summary>
        /// TextKeyValue 的文字表未還原（其內容是加密的），查不到時傳回 null
        /// </summary>
        public static string GetText(TextEnum key)
        {
            return TextKeyValue.keyPair.TryGetValue(key, out var text) ? text : null;
        }
    }
}
