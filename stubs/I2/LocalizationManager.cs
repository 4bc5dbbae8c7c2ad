// Stand-in for I2 Localization's LocalizationManager (namespace I2.Loc): term lookup in the language
// source that ships with the game, and the current-language switch. The source is read once, on first
// use, from Resources/I2Languages as CSV: a header row "Key,English [en],Chinese (Simplified) [zh-CN],..."
// (language name, its code in brackets), then one row per term with its text in each language.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static List<string> languageNames;
        static List<string> languageCodes;
        static Dictionary<string, string[]> terms;
        static int current;

        /// <summary>Raised after the current language changes.</summary>
        public static event Action OnLocalizeEvent;

        public static string CurrentLanguage
        {
            get { LoadSource(); return current < languageNames.Count ? languageNames[current] : string.Empty; }
            set { LoadSource(); SetLanguage(languageNames.IndexOf(value), value); }
        }

        public static string CurrentLanguageCode
        {
            get { LoadSource(); return current < languageCodes.Count ? languageCodes[current] : string.Empty; }
            set { LoadSource(); SetLanguage(languageCodes.IndexOf(value), value); }
        }

        /// <summary>
        /// The term's text in the current language (or in overrideLanguage, by name or code); the term
        /// itself when the source has no text for it. The source's languages are all left-to-right and
        /// it defines no parameters, so the RTL and parameter options change nothing.
        /// </summary>
        public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true,
            bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            LoadSource();
            int language = current;
            if (!string.IsNullOrEmpty(overrideLanguage))
            {
                language = languageNames.IndexOf(overrideLanguage);
                if (language < 0)
                    language = languageCodes.IndexOf(overrideLanguage);
            }
            string[] texts;
            if (Term == null || language < 0 || !terms.TryGetValue(Term, out texts) || language >= texts.Length || string.IsNullOrEmpty(texts[language]))
                return Term;
            return texts[language];
        }

        static void SetLanguage(int index, string asked)
        {
            if (index < 0)
            {
                Debug.LogWarning("I2 Localization: language '" + asked + "' is not in the language source");
                return;
            }
            if (index == current)
                return;
            current = index;
            if (OnLocalizeEvent != null)
                OnLocalizeEvent();
        }

        static void LoadSource()
        {
            if (terms != null)
                return;
            languageNames = new List<string>();
            languageCodes = new List<string>();
            terms = new Dictionary<string, string[]>();
            current = 0;
            TextAsset asset = Resources.Load<TextAsset>("I2Languages");
            if (asset == null)
            {
                Debug.LogWarning("I2 Localization: no language source (Resources/I2Languages)");
                return;
            }
            List<List<string>> rows = ReadCsv(asset.text);
            if (rows.Count == 0)
                return;
            for (int i = 1; i < rows[0].Count; i++)
            {
                string header = rows[0][i].Trim();
                int open = header.LastIndexOf('[');
                bool coded = open > 0 && header.EndsWith("]");
                languageNames.Add(coded ? header.Substring(0, open).Trim() : header);
                languageCodes.Add(coded ? header.Substring(open + 1, header.Length - open - 2).Trim() : header);
            }
            for (int r = 1; r < rows.Count; r++)
            {
                List<string> row = rows[r];
                if (row.Count == 0 || string.IsNullOrEmpty(row[0]))
                    continue;
                string[] texts = new string[languageNames.Count];
                for (int i = 0; i < texts.Length && i + 1 < row.Count; i++)
                    texts[i] = row[i + 1];
                terms[row[0]] = texts;
            }
        }

        /// <summary>Splits CSV text into rows of fields: quoted fields may hold commas, line breaks and doubled quotes.</summary>
        static List<List<string>> ReadCsv(string text)
        {
            List<List<string>> rows = new List<List<string>>();
            List<string> row = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c != '"')
                        field.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"')
                        field.Append(text[++i]);
                    else
                        quoted = false;
                }
                else if (c == '"')
                    quoted = true;
                else if (c == ',')
                {
                    row.Add(field.ToString());
                    field.Clear();
                }
                else if (c == '\n' || c == '\r')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                        i++;
                    row.Add(field.ToString());
                    field.Clear();
                    if (row.Count > 1 || row[0].Length > 0)
                        rows.Add(row);
                    row = new List<string>();
                }
                else
                    field.Append(c);
            }
            row.Add(field.ToString());
            if (row.Count > 1 || row[0].Length > 0)
                rows.Add(row);
            return rows;
        }
    }
}
