/*
 * Looks up translated strings for a resource pack in any language. The current language goes
 * through the pack's already loaded localizer. Any other language is read from its own .po file in
 * the pack folder on first request and then kept per language in a dictionary. The file name comes
 * from the pack configuration, which is loaded lazily from the same folder.
 */
using System.Collections.Generic;
using System.IO;

namespace Localization
{
    public partial class ResourcePack
    {
        /// <summary>
        /// Backing field for Configuration; stays null until the property is first read.
        /// </summary>
        private ResourcePackConfiguration configuration;

        /// <summary>
        /// Read once from the pack folder, on first use (the constructor needs FilePrefix).
        /// </summary>
        public ResourcePackConfiguration Configuration => this.configuration ??= ResourcePackConfiguration.Load(this.roolFolderPath);

        /// <summary>
        /// One entry per language already asked for; the value is null when that language has no
        /// .po file, so the file is probed only once per language.
        /// </summary>
        private readonly Dictionary<string, StringLocalizer> lanLocalizers = new Dictionary<string, StringLocalizer>();

        /// <summary>
        /// 获取指定语言的本地化字符串; 当前语言用已加载的 .po, 其它语言按需读取 "&lt;prefix&gt;.&lt;lan&gt;.po"
        /// </summary>
        public string GetString(string src, string lan)
        {
            // A null language or the current one is served by the single-argument GetString, so
            // the current language never enters lanLocalizers.
            if (lan == null || lan == LocalizerManager.Instance.CurrentLanguage) return this.GetString(src);
            if (!this.lanLocalizers.TryGetValue(lan, out var localizer))
            {
                // With FilePrefix null and lan "de" this gives roolFolderPath + "/res.de.po"; the
                // prefix defaults to "res".
                var filePath = roolFolderPath + "/" + (this.Configuration.FilePrefix ?? "res") + "." + lan + ".po";
                localizer = File.Exists(filePath) ? new StringLocalizer(this.key, StringLocalizeFileFormater.ParsePoFile(filePath)) : null;
                // Stored even when null, so a missing file is not checked again and later calls
                // for that language return null straight away.
                this.lanLocalizers[lan] = localizer;
            }
            // Looks up src.GetFilName() rather than src itself, and yields null when the language
            // had no file.
            return localizer?.GetString(src.GetFilName());
        }
    }
}
