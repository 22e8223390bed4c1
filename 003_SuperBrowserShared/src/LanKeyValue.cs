/*
 * Builds, once in the static constructor, a shared lookup from LanEnum languages to display labels
 * that any caller can read or replace.
 */
using System.Collections.Generic;
using UILanguage;

public class LanKeyValue
{
    public static Dictionary<LanEnum, string> keyPair;

    private static void Add(LanEnum key, object value)
    {
        // Indexer assignment overwrites a repeated key instead of throwing, and a non-string value
        // is stored as null.
        keyPair[key] = value as string;
    }

    static LanKeyValue()
    {
        keyPair = new Dictionary<LanEnum, string>();
        Add(LanEnum.en_US, "en-US English");
        Add(LanEnum.zh_CN, "zh-CN Chinese - Simplified");
        Add(LanEnum.zh_TW, "zh-TW Chinese (Traditional)");
        Add(LanEnum.ja_JP, "ja-JP Japanese");
        Add(LanEnum.ru_RU, "ru-RU Russian");
        Add(LanEnum.es_LA, "es-LA Spanish (Latin America)");
        Add(LanEnum.pt_BR, "pt-BR Portuguese (Brazil)");
        Add(LanEnum.vi_VN, "vi-VN Vietnam");
    }
}
