using System;
using SuperBrowserCommonShared.Helpers;

namespace SuperBrowserShared
{
    public static class UgString
    {
        /// <summary>
        /// The text backwards; null stays null.
        /// </summary>
        public static string Reverse(string text)
        {
            if (text == null)
                return null;
            var chars = text.ToCharArray();
            Array.Reverse(chars);
            return new string(chars);
        }

        /// <summary>
        /// Lower-case hex MD5 of the text's bytes in UgAssembly.Encoding; null stays null.
        /// </summary>
        public static string GetMd5HashFromBytes(string text)
        {
            return text == null ? null : SecurityHelper.GetMD5(text, UgAssembly.Encoding);
        }
    }
}
