// Stand-in for I2 Localization (I2.Loc): languages and terms from Resources/I2Languages.csv
// (Key,English,Russian), the current language, translations with {[NAME]} parameters, the
// parameters component, and the Localize component that holds a text's term.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;

namespace I2.Loc
{
    public class LanguageSourceData
    {
        internal readonly List<string> languages = new List<string>();
        internal readonly Dictionary<string, string[]> terms = new Dictionary<string, string[]>();
    }

    public static class LocalizationManager
    {
        private static string currentLanguage;

        public static List<LanguageSourceData> Sources { get; } = new List<LanguageSourceData>();

        public static void UpdateSources()
        {
            Sources.Clear();
            TextAsset file = Resources.Load<TextAsset>("I2Languages");
            if (file == null) return;
            List<string[]> rows = ParseCsv(file.text);
            var source = new LanguageSourceData();
            source.languages.AddRange(rows[0].Skip(1));
            foreach (string[] row in rows.Skip(1).Where(r => r.Length > 0 && r[0].Length > 0)) source.terms[row[0]] = row.Skip(1).ToArray();
            Sources.Add(source);
        }

        private static LanguageSourceData Source
        {
            get
            {
                if (Sources.Count == 0) UpdateSources();
                return Sources.FirstOrDefault() ?? new LanguageSourceData();
            }
        }

        public static string CurrentLanguage
        {
            get => currentLanguage ?? (currentLanguage = Source.languages.FirstOrDefault());
            set
            {
                if (!HasLanguage(value) || value == currentLanguage) return;
                currentLanguage = value;
                foreach (Localize localize in UnityEngine.Object.FindObjectsOfType<Localize>()) localize.OnLocalize();
            }
        }

        public static bool HasLanguage(string language) => Source.languages.Contains(language);

        public static List<string> GetAllLanguages() => Source.languages.ToList();

        /// <summary>
        /// This always returns true, whereas I2 reports whether the application is actually
        /// playing.
        /// </summary>
        public static bool IsPlaying() => true;

        /// <summary>
        /// FixForRTL, maxLineLengthForRTL and ignoreRTLnumbers are accepted but ignored, so
        /// right-to-left text comes back unchanged, unlike I2, which can reorder it. Only the
        /// parameters on localParametersRoot are applied.
        /// </summary>
        public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true,
            bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            if (Term == null || !Source.terms.TryGetValue(Term, out string[] values)) return null;
            int index = Source.languages.IndexOf(overrideLanguage ?? CurrentLanguage);
            string text = index >= 0 && index < values.Length ? values[index] : null;
            if (text == null || !applyParameters || localParametersRoot == null) return text;
            foreach (LocalizationParamsManager parameters in localParametersRoot.GetComponents<LocalizationParamsManager>())
                foreach (LocalizationParamsManager.ParamValue p in parameters._Params)
                    text = text.Replace("{[" + p.Name + "]}", p.Value);
            return text;
        }

        private static List<string[]> ParseCsv(string text)
        {
            var rows = new List<string[]>();
            var row = new List<string>();
            var cell = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); i++; }
                    else if (c == '"') quoted = false;
                    else cell.Append(c);
                }
                else if (c == '"') quoted = true;
                else if (c == ',') { row.Add(cell.ToString()); cell.Clear(); }
                else if (c == '\n' || c == '\r')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    row.Add(cell.ToString());
                    cell.Clear();
                    rows.Add(row.ToArray());
                    row.Clear();
                }
                else cell.Append(c);
            }
            if (cell.Length > 0 || row.Count > 0) { row.Add(cell.ToString()); rows.Add(row.ToArray()); }
            return rows;
        }
    }

    public class LocalizationParamsManager : MonoBehaviour
    {
        [Serializable]
        public struct ParamValue
        {
            public string Name, Value;
        }

        public List<ParamValue> _Params = new List<ParamValue>();

        public void SetParameterValue(string ParamName, string ParamValue, bool localize = true)
        {
            int index = _Params.FindIndex(p => p.Name == ParamName);
            var value = new ParamValue { Name = ParamName, Value = ParamValue };
            if (index >= 0) _Params[index] = value;
            else _Params.Add(value);
            if (localize) foreach (Localize text in GetComponents<Localize>()) text.OnLocalize();
        }
    }

    /// <summary>Puts the translation of its term, with the parameters of its object, on the object's text.</summary>
    public class Localize : MonoBehaviour
    {
        public string Term;

        private void OnEnable() => OnLocalize();

        public void OnLocalize()
        {
            string translation = LocalizationManager.GetTranslation(Term, applyParameters: true, localParametersRoot: gameObject);
            if (translation == null) return;
            TMP_Text tmp = GetComponent<TMP_Text>();
            if (tmp != null) tmp.text = translation;
            UnityEngine.UI.Text text = GetComponent<UnityEngine.UI.Text>();
            if (text != null) text.text = translation;
        }
    }
}
