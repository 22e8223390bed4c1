using System;
using System.Globalization;
using UILanguage;

namespace SuperBrowserShared.Model
{
    public static class LanEnumExtensions
    {
        extension(LanEnum)
        {
            /// <summary>
            /// The language of the UI culture; en_US for one that LanEnum doesn't list.
            /// </summary>
            public static LanEnum Current => Enum.TryParse(CultureInfo.CurrentUICulture.Name.Replace('-', '_'), out LanEnum lan) ? lan : LanEnum.en_US;
        }
    }
}
