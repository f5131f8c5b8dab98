using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace pculang
{
    /// <summary>
    /// The program's localized strings. Each file is UTF-8 text of KEY=text lines, read from the
    /// program folder (or from its language subfolder when one exists for the language id).
    /// Every file loaded adds to the same table, so keys of earlier files stay available.
    /// </summary>
    public class PCULanguage
    {
        private readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        /// <summary>
        /// Returns the number of strings read from the file, 0 when it is missing.
        /// </summary>
        public int LoadLocalizeStrings(string file, string langId)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string path = Path.Combine(Path.Combine(dir, langId ?? ""), file);
            if (!File.Exists(path))
            {
                path = Path.Combine(dir, file);
                if (!File.Exists(path))
                {
                    return 0;
                }
            }

            int count = 0;
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                int eq = line.IndexOf('=');
                if (eq <= 0)
                {
                    continue;
                }
                // "\n" in the text stands for a line break.
                strings[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Replace("\\n", "\n");
                count++;
            }
            return count;
        }

        /// <summary>
        /// Returns the text of key, or "key not found" when no file loaded it.
        /// </summary>
        public string GetLocalizedString(string key)
        {
            string text;
            if (key != null && strings.TryGetValue(key, out text))
            {
                return text;
            }
            return key + " not found";
        }
    }
}
