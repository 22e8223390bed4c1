/*
 * Reads a gettext .po file as UTF-8 into a dictionary from message id to translation, skipping
 * blank and comment lines. Each msgid starts a new entry, msgstr switches to the translation, and
 * quoted continuation lines extend whichever part is current. The finished entry is stored when
 * the next msgid or the end of the file arrives.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Localization
{
    /// <summary>
    /// 解析po文件格式
    /// </summary>
    class StringLocalizeFileFormater
    {
        /// <summary>
        /// 解析po文件, 需要i18N的所有的字符串
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static Dictionary<string, string> ParsePoFile(string filePath)
        {
            var dict = new Dictionary<string, string>();
            // msgid/msgstr 可跨多行 ("..." 续行); 空 msgid 为文件头, 空 msgstr 为未翻译, 都不收
            StringBuilder current = null, id = new StringBuilder(), str = new StringBuilder();
            void Flush()
            {
                // A later duplicate msgid replaces the earlier translation.
                if (id.Length > 0 && str.Length > 0) dict[id.ToString()] = str.ToString();
                current = null; id.Clear(); str.Clear();
            }
            foreach (var raw in File.ReadAllLines(filePath, Encoding.UTF8))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                if (line.StartsWith("msgid "))
                {
                    Flush();
                    current = id;
                    line = line.Substring(6).Trim();
                }
                else if (line.StartsWith("msgstr "))
                {
                    current = str;
                    line = line.Substring(7).Trim();
                }
                else if (!line.StartsWith("\""))
                {
                    // msgctxt, msgid_plural, msgstr[n]: not used here
                    current = null;
                    continue;
                }
                // After an unused keyword, current is null, so that keyword's continuation lines
                // are dropped. A line such as msgstr[0] also lands in that branch, because it
                // lacks the space after msgstr.
                if (current != null) current.Append(Unquote(line));
            }
            Flush();
            return dict;
        }

        private static string Unquote(string quoted)
        {
            var sb = new StringBuilder();
            // Drops the first and last characters, taken to be the quotes, and turns \n, \t and \r
            // into control characters. Any other escaped character, such as \" or \\, is kept as
            // itself. A backslash just before the closing quote stays literal, and input shorter
            // than two characters gives an empty string.
            var end = quoted.Length - 1;
            for (int i = 1; i < end; i++)
            {
                var c = quoted[i];
                if (c == '\\' && i + 1 < end)
                {
                    c = quoted[++i];
                    switch (c)
                    {
                        case 'n': c = '\n'; break;
                        case 't': c = '\t'; break;
                        case 'r': c = '\r'; break;
                    }
                }
                sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
