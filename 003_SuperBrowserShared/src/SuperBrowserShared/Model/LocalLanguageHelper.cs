using System.Collections.Generic;

namespace SuperBrowserShared.Model
{
    /// <summary>
    /// Interface texts in the current language, from TextKeyValue (whose texts are hidden: null here).
    /// </summary>
    public class LocalLanguageHelper
    {
        private static readonly LocalLanguageHelper instance = new LocalLanguageHelper();

        public static LocalLanguageHelper GetInstance() { return instance; }

        public string GetCurrentLocalLanguage()
        {
            return SuperBrowserShared.BaseConfig.CurrentTextEnum.ToString();
        }

        public TextItem CreateTextItem(TextEnum key)
        {
            TextKeyValue.keyPair.TryGetValue(key, out var text);
            return new TextItem { langeageValues = new Dictionary<string, string> { [GetCurrentLocalLanguage()] = text } };
        }

        public class TextItem
        {
            public Dictionary<string, string> langeageValues;
        }
    }
}
