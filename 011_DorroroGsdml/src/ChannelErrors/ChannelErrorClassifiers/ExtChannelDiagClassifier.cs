/*
 * Handles an extended channel diagnosis: within the channel entry for ErrorType it picks the first
 * nested entry whose ErrorType equals ExtErrorType. IsValid keeps that match in a field for Handle
 * to read. For example, ErrorType 0x10 with ExtErrorType 2 matches only the nested entry typed 2
 * under channel entry 0x10.
 */
using System.Linq;
using Dorroro.Gsdml.ChannelErrors.Domain;
using Dorroro.Gsdml.Extensions;
using Dorroro.Gsdml.GsdmlParsers.Domain;

namespace Dorroro.Gsdml.ChannelErrors.ChannelErrorClassifiers
{
    public class ExtChannelDiagClassifier : ChannelErrorClassifier
    {
        private ExtChannelDiagItemT extChannelDiagItem;

        public ExtChannelDiagClassifier(IGsdmlParserData data)
            : base(data)
        {
        }

        public override ChannelError Handle(ChannelErrorParameters channelErrorParameters)
        {
            var errorTextId = extChannelDiagItem.Name?.TextId.ValidateChannelDataTextId();
            var helpTextId = extChannelDiagItem.Help?.TextId.ValidateChannelDataTextId();

            var errorText = Data.LanguageDictionary.GetLanguageString(errorTextId);
            var helpText = Data.LanguageDictionary.GetLanguageString(helpTextId);

            return new ChannelError(errorText, helpText);
        }

        public override bool IsValid(ChannelErrorParameters channelErrorParameters)
        {
            var containingItems = Data.Profile.GetChannelDiagItems().GetChannelItem(channelErrorParameters.ErrorType);
            // Both null-conditionals turn a missing channel entry or an empty nested list into a
            // null match, so IsValid reports false instead of throwing.
            extChannelDiagItem = containingItems?.ExtChannelDiagList?
                .FirstOrDefault(p => p.ErrorType == channelErrorParameters.ExtErrorType);

            return extChannelDiagItem != null;
        }
    }
}
