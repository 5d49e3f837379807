/*
 * Maps text ids to localized strings. A lookup falls back to the id itself when it is missing, and
 * to an empty string when the id is null or empty.
 */
using System.Collections.Generic;

namespace Dorroro.Gsdml.GsdmlParsers.Domain
{
    public class LanguageDictionary
    {
        public LanguageDictionary()
        {
            Language = new Dictionary<string, string>();
        }

        public Dictionary<string, string> Language { get; private set; }

        public void Add(string textId, string value)
        {
            // The indexer overwrites, so adding an id that already exists replaces its text
            // instead of throwing.
            Language[textId] = value;
        }

        public string GetLanguageString(string key)
        {
            var result = string.Empty;
            if (!string.IsNullOrEmpty(key))
            {
                result = Language.ContainsKey(key) ? Language[key] : key;
            }

            return result;
        }
    }
}
