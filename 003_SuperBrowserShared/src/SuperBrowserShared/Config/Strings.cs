using System.Text;

namespace SuperBrowserShared.Config
{
    public static class Strings
    {
        /// <summary>
        /// Null bytes throw. Invalid UTF-8 sequences become U+FFFD instead of failing.
        /// </summary>
        public static string ByteArray2String(byte[] bytes)
        {
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
