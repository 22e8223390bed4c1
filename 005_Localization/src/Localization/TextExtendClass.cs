/*
 * Extension methods that localize TextEnum members by their names through LocalizerManager and map
 * LanEnum members to fixed display names.
 */
using Localization;
using System.Collections.Generic;
using System.Text;

namespace Localization
{
    public static class TextExtendClass
    {
        public static string Localize(this TextEnum langeageEnum)
        {
            // A member named X gives the key "X", which has no '/'. GetBasePath therefore makes
            // "X" the pack key too, and without a pack of that name, "X" itself comes back.
            return LocalizerManager.Instance.GetString(langeageEnum.ToString());
          
        }

        /// <summary>
        /// Resolves the enum member's name as a key in the given language.
        /// </summary>
        public static string Localize(this TextEnum langeageEnum,string lan)
        {
            return LocalizerManager.Instance.GetString(langeageEnum.ToString(),lan);

        }


        public static string Text(this LanEnum langeageEnum)
        {
            // The table is rebuilt on every call. The indexer throws KeyNotFoundException for any
            // LanEnum value that is not listed.
            var languageNames = new Dictionary<LanEnum, string>()
            {
                { LanEnum.English, "English" },
                { LanEnum.French, "French" },
                { LanEnum.German, "German" },
                { LanEnum.Italian, "Italian " },
                { LanEnum.Portuguese, "Portuguese" },
                { LanEnum.Japanese, "Japanese" },
                { LanEnum.Korean, "Korean" },
                { LanEnum.Spanish, "Spanish" },
                { LanEnum.SimplifiedChinese, "简体中文" },
                { LanEnum.TraditionalChinese, "繁体中文" },
                { LanEnum.Russian, "Русский" }
            };
            return languageNames[langeageEnum];

        }

    }
}
