/*
 * Swaps each regex match for a callback's value; APPID is the escaped pattern matching the literal
 * text {appid}.
 */
using System;
using System.Text.RegularExpressions;

namespace SuperBrowserShared.Config
{
    public static class IdCardInfoExtractor
    {
        /// <summary>
        /// The app-id placeholder of a gateway address.
        /// </summary>
        public const string APPID = @"\{appid\}";

        public static string RegexReplaceByMatch(string input, string pattern, Func<string> replacement)
        {
            // The callback runs once per match.
            return Regex.Replace(input, pattern, match => replacement());
        }
    }
}
