using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SoftphoneGUI2
{
    /// <summary>
    /// Language text from INI files (UTF-8, [section], key=value, ';' comments), and the LCD words
    /// of every language, by which the phone's menu screens are recognised.
    /// </summary>
    class CLangController
    {
        private Dictionary<string, Dictionary<string, string>> mItems = new Dictionary<string, Dictionary<string, string>>();
        private Dictionary<string, int> mLcdWords = new Dictionary<string, int>();
        private List<string> mNoEntryWords = new List<string>();

        /// <summary>
        /// Loads a language file, relative to the program's folder unless the path is absolute.
        /// A missing or unreadable file returns false and keeps the items loaded before.
        /// </summary>
        public bool Initialize(string file)
        {
            try
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
                if (!File.Exists(path))
                {
                    return false;
                }
                mItems = ReadIni(path);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public string GetItem(string section, string key)
        {
            Dictionary<string, string> items;
            string value;
            if (mItems.TryGetValue(section, out items) && items.TryGetValue(key, out value))
            {
                return value;
            }
            return "";
        }

        /// <summary>
        /// Reads section [lcd_word] of every *.lang file in the folder: keys 1 to 6 are menu words
        /// (the number is the expander they open), NOENTRY is the "no entries" text.
        /// </summary>
        public void LcdChackWordRead(string folder)
        {
            Dictionary<string, int> words = new Dictionary<string, int>();
            List<string> noEntryWords = new List<string>();
            foreach (string path in Directory.GetFiles(folder, "*.lang"))
            {
                Dictionary<string, string> section;
                if (!ReadIni(path).TryGetValue("lcd_word", out section))
                {
                    continue;
                }
                foreach (KeyValuePair<string, string> item in section)
                {
                    int no;
                    if (item.Value.Length == 0)
                    {
                        continue;
                    }
                    if (item.Key == "NOENTRY")
                    {
                        noEntryWords.Add(item.Value);
                    }
                    else if (int.TryParse(item.Key, out no) && no >= 1 && no <= 6)
                    {
                        words[item.Value] = no;
                    }
                }
            }
            mLcdWords = words;
            mNoEntryWords = noEntryWords;
        }

        /// <summary>
        /// The number of the menu word equal to the trimmed text, or -1.
        /// </summary>
        public int LcdChackWord(string str)
        {
            int no;
            if (mLcdWords.TryGetValue(str.Trim(), out no))
            {
                return no;
            }
            return -1;
        }

        public bool NoEntriesChack(string str)
        {
            foreach (string word in mNoEntryWords)
            {
                if (str.Contains(word))
                {
                    return true;
                }
            }
            return false;
        }

        private static Dictionary<string, Dictionary<string, string>> ReadIni(string path)
        {
            Dictionary<string, Dictionary<string, string>> sections = new Dictionary<string, Dictionary<string, string>>();
            Dictionary<string, string> current = null;
            foreach (string raw in File.ReadAllLines(path, Encoding.UTF8))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith(";"))
                {
                    continue;
                }
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    string name = line.Substring(1, line.Length - 2).Trim();
                    if (!sections.TryGetValue(name, out current))
                    {
                        current = new Dictionary<string, string>();
                        sections[name] = current;
                    }
                    continue;
                }
                int eq = line.IndexOf('=');
                if (eq > 0 && current != null)
                {
                    current[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            }
            return sections;
        }
    }
}
