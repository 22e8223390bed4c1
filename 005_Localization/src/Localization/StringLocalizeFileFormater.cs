using System.Collections.Generic;

namespace Localization
{
    /// <summary>
    /// 解析po文件格式
    /// </summary>
    class StringLocalizeFileFormater
    {
        /// <summary>
        /// 解析po文件, 需要i18N的所有的字符串
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static Dictionary<string, string> ParsePoFile(string filePath)
        {
            // Always returns an empty map, so every lookup falls back to its key.
            return new Dictionary<string, string>();
        }
    }
}
