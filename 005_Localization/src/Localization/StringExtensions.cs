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

        /// <summary>
        /// The pack name a path or key points at: its first segment, taken relative to
        /// LocalizerManager's ConfigFolder when it lies under it ("Config/packA" and "packA/L00001"
        /// both give "packA"; a bare key gives itself).
        /// </summary>
        public static string GetBasePath(this string src)
        {
            var root = LocalizerManager.Instance.ConfigFolder;
            if (!string.IsNullOrEmpty(root) && src.StartsWith(root)) src = src.Substring(root.Length);
            var i = src.IndexOfAny(new[] { '/', '\\' });
            return i < 0 ? src : src.Substring(0, i);
        }

        /// <summary>
        /// The last segment of a path or key ("packA/L00001" gives "L00001").
        /// </summary>
        public static string GetFilName(this string src)
        {
            return src.Substring(src.LastIndexOfAny(new[] { '/', '\\' }) + 1);
        }

        public static bool LastCharEqual(this string src, string last)
        {
            return src != null && src.EndsWith(last);
        }
    }
}
