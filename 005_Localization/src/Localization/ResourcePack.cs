/*
 * Represents one pack folder, keyed by its base name. On construction it loads its strings from
 * the .po file for the current language in the folder root. String lookups return null when that
 * file is missing. Image lookups try the pack's ui folder before the sibling _UNSET pack.
 */
using System.IO;

namespace Localization
{
    public partial class ResourcePack
    {
        private string roolFolderPath;
        private StringLocalizer stringLocalizer;

        /// <summary>
        /// For example, no FilePrefix with French as the current language gives "res.French.po".
        /// </summary>
        private string stringLocalizedFileName => (this.Configuration.FilePrefix ?? "res") + "." + (LocalizerManager.Instance.CurrentLanguage ?? "CurrentLanguage") + ".po";

        public readonly string key;

        #region constructor
        public ResourcePack(string path)
        {
            this.roolFolderPath = path;
            this.key = path.GetBasePath();
            this.LoadStringLocalizer();
        }
        #endregion

        #region private methods
        private void LoadStringLocalizer()
        {
            var filePath = roolFolderPath + "/" + this.stringLocalizedFileName;
            if (!File.Exists(filePath)) return;
            var dict = StringLocalizeFileFormater.ParsePoFile(filePath);
            this.stringLocalizer = new Localization.StringLocalizer(this.key, dict);
        }
        #endregion

        #region public methods

        /// <summary>
        /// 获取本地化的字符串
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public string GetString(string src)
        {
            // Only the key's last segment is looked up, so "packA/L00001" is looked up as
            // "L00001".
            return this.stringLocalizer?.GetString(src.GetFilName());

        }

        #endregion

        #region public methods

        /// <summary>
        /// 获取本地化的图片路径
        /// </summary>
        /// <param name="srcPath"></param>
        /// <returns></returns>
        public string GetImagePath(string srcPath)
        {
            var filePath = this.roolFolderPath + "/ui/" + srcPath;
            if (File.Exists(filePath)) return filePath;

            // Falls back to the standard _UNSET copy, and returns null when neither folder has the
            // file.
            filePath = this.roolFolderPath + "_UNSET/ui/" + srcPath;
            if (File.Exists(filePath)) return filePath;

            return null;
        }

        #endregion

    }
}
