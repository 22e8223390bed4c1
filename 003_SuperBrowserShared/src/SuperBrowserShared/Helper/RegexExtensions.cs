using System.Text.RegularExpressions;

namespace SuperBrowserShared.Helper
{
    /// <summary>
    /// Reads one group of a pattern from a text (BrowserVersionModel's user-agent parsing).
    /// </summary>
    public static class RegexExtensions
    {
        /// <summary>
        /// True when the pattern matches; value is its "ver" group (the first group when it has none).
        /// </summary>
        public static bool ParseValueFromRegex(this string text, string pattern, out string value, RegexOptions options = RegexOptions.None)
        {
            Match match = Regex.Match(text, pattern, options);
            value = !match.Success ? null : match.Groups["ver"].Success ? match.Groups["ver"].Value : match.Groups[1].Value;
            return match.Success;
        }

        /// <summary>
        /// The value of group number index ("" when the pattern does not match).
        /// </summary>
        public static string ParseValueFromRegex(this string text, string pattern, int index)
        {
            Match match = Regex.Match(text, pattern, RegexOptions.IgnoreCase);
            return match.Success ? match.Groups[index].Value : "";
        }
    }
}
