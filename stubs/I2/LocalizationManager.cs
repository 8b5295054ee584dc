// Stand-in for I2 Localization (I2.Loc): LocalizationManager.
// This is a stand-in written for the plain .NET build. The terms come from the game's terms
// table, Resources/I2Languages.tsv beside the program: a header line, then one line a term,
// "term<TAB>English text".
using System;
using System.Collections.Generic;
using System.IO;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static Dictionary<string, TermData> terms;

        /// <summary>The text of a term in the current language (English), or null when there is no such term.</summary>
        public static string GetTranslation(string Term)
        {
            TermData data = GetTermData(Term);
            return data != null ? data.Languages[0] : null;
        }

        /// <summary>The term's entry, or null when the table has no such term.</summary>
        public static TermData GetTermData(string term)
        {
            if (string.IsNullOrEmpty(term)) return null;
            if (terms == null) Load();
            TermData data;
            return terms.TryGetValue(term, out data) ? data : null;
        }

        static void Load()
        {
            terms = new Dictionary<string, TermData>();
            string path = Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.tsv");
            string[] lines = File.ReadAllLines(path);
            for (int i = 1; i < lines.Length; i++) {
                string[] cells = lines[i].Split('\t');
                if (cells.Length < 2 || cells[0].Length == 0) continue;
                TermData data = new TermData();
                data.Term = cells[0];
                data.Languages = new string[] { cells[1] };
                terms[data.Term] = data;
            }
        }
    }
}
