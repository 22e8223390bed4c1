using System.Text;

namespace Localization
{
    public static class StringExtensions
    {
       
        public static string Localize(this string src,string lan)
        {
            return LocalizerManager.Instance.GetString(src, lan);
            
        }
        public static string Localize(this string src)
        {
           return   LocalizerManager.Instance.GetString(src);

        }

        /// <summary>
        /// The format string is localized first, so placeholders must survive in the translated
        /// text.
        /// </summary>
        public static string Format(this string src,params object[] args)
        {
            return string.Format(src.Localize() ,args);
        }
    }
}
