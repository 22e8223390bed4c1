using System.Text;

namespace SuperBrowserShared
{
    public static class AutoEscape
    {
        /// <summary>
        /// The text with each character the encoding can't hold written as \uXXXX; null stays null.
        /// </summary>
        public static string GetEncodingText(Encoding encoding, string text)
        {
            if (text == null)
                return null;
            var sb = new StringBuilder();
            for (var i = 0; i < text.Length; i++)
            {
                var s = char.IsSurrogatePair(text, i) ? text.Substring(i++, 2) : text[i].ToString();
                if (encoding.GetString(encoding.GetBytes(s)) == s)
                    sb.Append(s);
                else
                    foreach (var c in s)
                        sb.Append("\\u").Append(((int)c).ToString("x4"));
            }
            return sb.ToString();
        }
    }
}
