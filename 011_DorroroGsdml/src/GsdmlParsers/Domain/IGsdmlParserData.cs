/*
 * Exposes parsed GSDML state: profile, file name, language texts, graphics, categories, parameter
 * values, range parser and caching manager.
 */
using Dorroro.IoModuleRanges;
using Velteza.Services.Interfaces;

namespace Dorroro.Gsdml.GsdmlParsers.Domain
{
    public interface IGsdmlParserData
    {
        ISO15745Profile Profile { get; }

        GsdmlFileName FileName { get; }

        LanguageDictionary LanguageDictionary { get; }

        GraphicList Graphics { get; }

        ModuleCategoryList Categories { get; }

        ParameterValueList ParameterValues { get; }

        RangeParser RangeParser { get; }

        ICachingManager CachingManager { get; }
    }
}
