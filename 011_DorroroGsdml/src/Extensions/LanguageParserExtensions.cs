/*
 * Builds a LanguageDictionary from a profile's external texts. English uses the primary language
 * list, and any other code reads that language's list instead. GsdmlParserData calls this whenever
 * the two-letter UI language changes.
 */
using Dorroro.Gsdml.GsdmlParsers.Domain;

namespace Dorroro.Gsdml.Extensions
{
    public static class LanguageParserExtensions
    {
        public static LanguageDictionary GetLanguageDictionary(this ISO15745Profile profile, string languageCode)
        {
            var text = profile.GetPrimaryLanguageT();
            // The comparison ignores case, so "EN" also selects the primary texts.
            if (!languageCode.Equals("en", System.StringComparison.InvariantCultureIgnoreCase))
            {
                text = profile.GetLanguageT(languageCode);
            }

            return text.ConvertToLanguageDictionary();
        }

        public static LanguageDictionary ConvertToLanguageDictionary(this ExternalTextT[] externalTexts)
        {
            var dictionary = new LanguageDictionary();
            foreach (var externalText in externalTexts)
            {
                // LanguageDictionary.Add overwrites existing entries, so when a TextId repeats,
                // the last text wins.
                dictionary.Add(externalText.TextId, externalText.Value);
            }

            return dictionary;
        }
    }
}
