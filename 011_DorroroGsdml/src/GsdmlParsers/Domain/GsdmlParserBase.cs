/*
 * Base for GSDML parsers that holds the parser data and range parser passed in, which only the
 * constructor sets.
 */
using Dorroro.IoModuleRanges;

namespace Dorroro.Gsdml.GsdmlParsers.Domain
{
    public abstract class GsdmlParserBase
    {
        public GsdmlParserBase(IGsdmlParserData data, RangeParser rangeParser)
        {
            Data = data;
            RangeParser = rangeParser;
        }

        public IGsdmlParserData Data { get; private set; }

        public RangeParser RangeParser { get; private set; }
    }
}
