using Localization;

namespace SuperBrowserShared
{
    //text of a TextEnum key in the current language (Localization's packs)
    public class LanguageRes
    {
        public static LanguageRes Instance { get; } = new LanguageRes();

        public string GetValue(TextEnum key)
        {
            return key.Localize();
        }
    }
}
