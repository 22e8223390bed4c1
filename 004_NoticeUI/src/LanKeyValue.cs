/*
 * Maps each language enum value to a localized title string, filled once by the static constructor
 * before the class is first used.
 */
using System.Collections.Generic;
using UILanguage;

public class LanKeyValue
{
    public static Dictionary<LanEnum, string> keyPair;

    private static void Add(LanEnum key, object value)
    {
        // A value that is not a string is stored as null through the as cast, and a repeated key
        // overwrites the earlier entry.
        keyPair[key] = value as string;
    }

    static LanKeyValue()
    {
        keyPair = new Dictionary<LanEnum, string>();
        Add(LanEnum.zh_CN, "知易EOP助手");
        Add(LanEnum.en_US, "EOP Manager");
        Add(LanEnum.zh_TW, "知易EOP助手");
        Add(LanEnum.ja_JP, "知易EOPアシスタント");
        Add(LanEnum.es_LA, "Asistente de EOP de Lantemex");
        Add(LanEnum.pt_BR, "Assistente EOP da Lantemex");
        Add(LanEnum.ru_RU, "Помощник EOP");
        Add(LanEnum.vi_VN, "Trợ lý EOP");
    }
}
