/*
 * Reads and rewrites an INI file of [section] headers and key=value lines, loading all its lines
 * on every call and matching section and key names without regard to case. IniWriteValue replaces
 * a key in place or inserts it at the end of its section. When the section is missing it creates
 * it at the file's end, and it writes UTF-8 without a byte order mark.
 * IniReadValueOrWriteDefaultValue combines reading and writing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace INIFile
{
    /// <summary>
    /// Чтение и запись INI файла: [секция], ключ=значение
    /// </summary>
    public class INIManager
    {
        public string path;

        public INIManager(string INIPath)
        {
            path = INIPath;
        }

        /// <summary>
        /// Значение ключа, "" если нет файла, секции или ключа
        /// </summary>
        public string IniReadValue(string Section, string Key)
        {
            if (!File.Exists(path)) return "";
            // section stays null until the first header, and Same is false for null, so key lines
            // above any header are never matched.
            string section = null;
            foreach (string raw in File.ReadAllLines(path, Encoding.UTF8))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                    section = line.Substring(1, line.Length - 2).Trim();
                else if (Same(section, Section) && IsKey(line, Key))
                    return line.Substring(line.IndexOf('=') + 1).Trim();
            }
            return "";
        }

        /// <summary>
        /// Пишет ключ, остальные секции и ключи файла остаются
        /// </summary>
        public void IniWriteValue(string Section, string Key, string Value)
        {
            var lines = new List<string>(File.Exists(path) ? File.ReadAllLines(path, Encoding.UTF8) : new string[0]);
            string section = null;
            int sectionEnd = -1;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                    // sectionEnd starts just past the header and moves past each non-empty line of
                    // the section. For the lines "[A]", "x=1", "", "[B]", a new key y lands after
                    // x=1 and before the blank line.
                    if (Same(section, Section)) sectionEnd = i + 1;
                }
                else if (Same(section, Section))
                {
                    if (IsKey(line, Key))
                    {
                        // The whole line is replaced, so the caller's spelling of Key is written
                        // and the original spacing is not kept.
                        lines[i] = Key + "=" + Value;
                        File.WriteAllLines(path, lines, new UTF8Encoding(false));
                        return;
                    }
                    if (line.Length > 0) sectionEnd = i + 1;
                }
            }
            if (sectionEnd < 0)
            {
                lines.Add("[" + Section + "]");
                sectionEnd = lines.Count;
            }
            lines.Insert(sectionEnd, Key + "=" + Value);
            File.WriteAllLines(path, lines, new UTF8Encoding(false));
        }

        /// <summary>
        /// Значение ключа; если его нет или оно пустое, пишет значение по умолчанию и возвращает его
        /// </summary>
        public string IniReadValueOrWriteDefaultValue(string Section, string Key, string DefaultValue)
        {
            string value = IniReadValue(Section, Key);
            // An empty stored value counts as missing and is overwritten with the default.
            if (string.IsNullOrEmpty(value))
            {
                IniWriteValue(Section, Key, DefaultValue);
                value = DefaultValue;
            }
            return value;
        }

        public int StrToIntDef(string s, int @default)
        {
            return int.TryParse(s, out int number) ? number : @default;
        }

        /// <summary>
        /// A line is a key only when '=' appears after its first character; the text before the '='
        /// is trimmed before comparison.
        /// </summary>
        private static bool IsKey(string line, string key) => line.IndexOf('=') > 0 && Same(line.Substring(0, line.IndexOf('=')).Trim(), key);

        private static bool Same(string a, string b) => a != null && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }
}
