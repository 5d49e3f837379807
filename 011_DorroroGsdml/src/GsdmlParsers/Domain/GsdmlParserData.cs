/*
 * Holds one parsed GSDML profile together with its file name, range parser and caching manager,
 * and builds localized lookups from it on demand. Graphics and categories are built on first
 * access and then kept. The language dictionary is rebuilt when the current thread's UI language
 * changes. Parameter values are rebuilt whenever the dictionary instance differs from the one they
 * were made with, so their texts follow the UI language.
 */
using Dorroro.Gsdml.Extensions;
using Dorroro.IoModuleRanges;
using Velteza.Services.Interfaces;
using System.Globalization;
using System.Threading;

namespace Dorroro.Gsdml.GsdmlParsers.Domain
{
    public class GsdmlParserData : IGsdmlParserData
    {
        private LanguageDictionary laguageDictionary;

        /// <summary>
        /// The culture that laguageDictionary was built for; it stays null until LanguageDictionary
        /// is first read.
        /// </summary>
        private CultureInfo oldCulture;

        private ModuleCategoryList categories;

        private GraphicList graphics;

        private ParameterValueList parameterValues;

        /// <summary>
        /// The dictionary instance that parameterValues was built with.
        /// </summary>
        private LanguageDictionary oldParameterValuesDict;

        public GsdmlParserData(string fileName, ISO15745Profile profile, RangeParser rangeParser, ICachingManager cachingManager)
        {
            Profile = profile;
            FileName = new GsdmlFileName(fileName);
            RangeParser = rangeParser;
            CachingManager = cachingManager;
        }

        public ICachingManager CachingManager { get; }

        public ISO15745Profile Profile { get; private set; }

        public GsdmlFileName FileName { get; private set; }

        public RangeParser RangeParser { get; private set; }

        public LanguageDictionary LanguageDictionary
        {
            get
            {
                var currentCulture = Thread.CurrentThread.CurrentUICulture;
                // On the first read, the null dictionary short-circuits the test, so oldCulture is
                // never read while it is still null. A switch from en-US to en-GB keeps the cached
                // dictionary, because only the two-letter codes are compared.
                if (laguageDictionary == null || !currentCulture.TwoLetterISOLanguageName.Equals(oldCulture.TwoLetterISOLanguageName, System.StringComparison.InvariantCulture))
                {
                    laguageDictionary = Profile.GetLanguageDictionary(currentCulture.TwoLetterISOLanguageName);
                    oldCulture = currentCulture;
                }

                return laguageDictionary;
            }
        }

        public GraphicList Graphics
        {
            get
            {
                if (graphics == null)
                {
                    graphics = Profile.GetGraphics();
                }

                return graphics;
            }
        }

        public ModuleCategoryList Categories
        {
            get
            {
                if (categories == null)
                {
                    categories = Profile.GetCategoryList();
                }

                return categories;
            }
        }

        public ParameterValueList ParameterValues
        {
            get
            {
                // This compares references: each rebuild in LanguageDictionary produces a new
                // instance, and that in turn triggers a rebuild here.
                if (parameterValues == null || oldParameterValuesDict != LanguageDictionary)
                {
                    oldParameterValuesDict = LanguageDictionary;
                    parameterValues = Profile.GetParameterValueList(LanguageDictionary);
                }

                return parameterValues;
            }
        }
    }
}
