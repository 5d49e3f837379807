/*
 * Answers diagnostic lookups against the parsed GSDML data held by the base parser. Channel and
 * extended channel errors go to one classifier built from that data in the constructor.
 * Manufacturer-specific diagnoses are found by matching the user structure identifier among the
 * profile's unit diagnosis type items, with the name resolved through the language dictionary.
 * Each path that finds nothing returns a new, unfilled ManufacturerSpecificDiagnosis instead of
 * null.
 */
using System.Linq;
using Dorroro.Gsdml.ChannelErrors.Domain;
using Dorroro.Gsdml.ChannelErrors.Factories;
using Dorroro.Gsdml.Extensions;
using Dorroro.Gsdml.GsdmlParsers.Domain;
using Dorroro.IoModuleRanges;

namespace Dorroro.Gsdml.GsdmlParsers.Parsers
{
    public class GsdmlDiagParser : GsdmlParserBase
    {
        private readonly IChannelErrorClassifier channelErrorClassifier;

        public GsdmlDiagParser(IGsdmlParserData data, RangeParser rangeParser)
            :base(data, rangeParser)
        {
            // Built once per parser from the same data, so every classification call reuses it.
            channelErrorClassifier = new ChannelErrorClassifierFactory().Create(data);
        }

        public ChannelError GetChannelError(ushort errorType, uint api)
        {
            return channelErrorClassifier.Classify(new ChannelErrorParameters(errorType, api));
        }

        public ChannelError GetExtChannelError(ushort errorType, ushort extErrorType, uint api)
        {
            // Same as GetChannelError, but the extended error type is added to the parameters
            // handed to the classifier.
            return channelErrorClassifier.Classify(new ChannelErrorParameters(errorType, extErrorType, api));
        }

        public ManufacturerSpecificDiagnosis GetManufacturerSpecificDiagnosis(ushort structureIdentifier)
        {
            ManufacturerSpecificDiagnosis diag = new ManufacturerSpecificDiagnosis();
            UnitDiagTypeItemT[] unitDiagTypeItemTs = Data.Profile.GetUnitDiagTypeItemT();
            if (!unitDiagTypeItemTs.Any())
            {
                return diag;
            }
            UnitDiagTypeItemT unitDiagTypeItemT =
                unitDiagTypeItemTs.FirstOrDefault(p => p.UserStructureIdentifier == structureIdentifier);
            if (unitDiagTypeItemT == null)
            {
                return diag;
            }

            // Only the first reference supplies the name, data type and byte offset; the last two
            // are stored as their string forms.
            UnitDiagTypeItemTRef unitDiagTypeItemTRef = unitDiagTypeItemT.Ref.FirstOrDefault();
            if (unitDiagTypeItemTRef == null)
            {
                return diag;
            }

            diag.Name = Data.LanguageDictionary.GetLanguageString(unitDiagTypeItemTRef.TextId);
            diag.DataType = unitDiagTypeItemTRef.DataType.ToString();
            diag.ByteOffset = unitDiagTypeItemTRef.ByteOffset.ToString();

            return diag;
        }
    }
}
