using System.Globalization;
using System.IO;
using System.Xml;

namespace SuperBrowserShared
{
    /// <summary>
    /// Chooses the UI language and finds its language file (Language\&lt;name&gt;.xml under AppPath).
    /// </summary>
    public static class LanguageHelper
    {
        private const int LCID_ZH_CN = 2052;

        /// <summary>
        /// Path of the language file in use; null when none was found.
        /// </summary>
        public static string CurrentLanguageXml { get; set; }

        /// <summary>
        /// Language of the UI culture. TextEnum names Simplified Chinese only, so any other
        /// culture gives None, the default language.
        /// </summary>
        public static TextEnum GetCurrentUICulture()
        {
            return CultureInfo.CurrentUICulture.LCID == LCID_ZH_CN ? TextEnum.ZHCN : TextEnum.None;
        }

        /// <summary>
        /// The file named after the language, else the one named after the UI culture's LCID,
        /// else null.
        /// </summary>
        public static string GetXmlFileByLCIDAndLanguageFile(string languageName)
        {
            var folder = Path.Combine(BaseConfig.AppPath, "Language");
            var file = Path.Combine(folder, languageName + ".xml");
            if (File.Exists(file))
                return file;
            file = Path.Combine(folder, CultureInfo.CurrentUICulture.LCID + ".xml");
            return File.Exists(file) ? file : null;
        }

        /// <summary>
        /// Node under the root of the current language file; null without a file or node.
        /// </summary>
        public static XmlNode GetXmlNodeByPath(string path)
        {
            if (CurrentLanguageXml == null)
                return null;
            return GXmlHelper.GetSingleNode(CurrentLanguageXml, "/*/" + path);
        }
    }
}
