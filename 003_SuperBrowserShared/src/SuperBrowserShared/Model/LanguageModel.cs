/*
 * Holds one language code for the whole process; when it is unset or blank, the current LanEnum
 * value in upper case is returned instead.
 */
using System;
using UILanguage;

namespace SuperBrowserShared.Model
{
    public class LanguageModel
    {
        static string _language = "";
        public static void SetLanguage(string language)
        {
            _language = language;
        }

        public static string GetLanguage()
        {
            if (string.IsNullOrWhiteSpace(_language))
            {
                return LanEnum.Current.ToString().ToUpper();
            }
            else
            {
                return _language;
            }
        }


    }
}
