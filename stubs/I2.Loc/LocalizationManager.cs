// Stand-in for I2 Localization (I2.Loc): terms and their translations come from the game's
// Resources/I2Languages.csv (Key, then one column a language); English is current at start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static List<string[]> rows;

        static List<string[]> Rows
        {
            get { return rows ?? (rows = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.csv")).Select(SplitCsv).ToList()); }
        }

        public static string CurrentLanguage { get; set; } = "English";

        public static bool HasLanguage(string language)
        {
            return Rows[0].Skip(1).Contains(language);
        }

        /// <summary>
        /// The term's text in the current language; null for an unknown term.
        /// </summary>
        public static string GetTranslation(string term)
        {
            var column = Array.IndexOf(Rows[0], CurrentLanguage);
            return Rows.Skip(1).FirstOrDefault(row => row[0] == term)?[column];
        }

        static string[] SplitCsv(string line)
        {
            return Regex.Matches(line, "(?:^|,)(\"(?:[^\"]|\"\")*\"|[^,]*)")
                .Select(m => m.Groups[1].Value)
                .Select(v => v.StartsWith("\"") ? v.Substring(1, v.Length - 2).Replace("\"\"", "\"") : v)
                .ToArray();
        }
    }

    /// <summary>
    /// Fills each {[NAME]} of its object's text with the value set for NAME.
    /// </summary>
    public class LocalizationParamsManager : MonoBehaviour
    {
        readonly Dictionary<string, string> parameters = new Dictionary<string, string>();
        string template;

        public void SetParameterValue(string paramName, string paramValue)
        {
            var text = GetComponent<TMP_Text>();
            template = template ?? text.text;
            parameters[paramName] = paramValue;
            text.text = parameters.Aggregate(template, (current, p) => current.Replace("{[" + p.Key + "]}", p.Value));
        }
    }
}
