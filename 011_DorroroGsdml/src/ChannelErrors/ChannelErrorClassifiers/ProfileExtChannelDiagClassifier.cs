/*
 * Handles an extended diagnosis nested under a profile channel entry that is selected by ErrorType
 * and Api. The first nested item whose ErrorType equals ExtErrorType is used, but only if it has
 * both a name and help. That stored match is what Handle turns into texts.
 */
using System.Linq;
using Dorroro.Gsdml.ChannelErrors.Domain;
using Dorroro.Gsdml.Extensions;
using Dorroro.Gsdml.GsdmlParsers.Domain;

namespace Dorroro.Gsdml.ChannelErrors.ChannelErrorClassifiers
{
    public class ProfileExtChannelDiagClassifier : ChannelErrorClassifier
    {
        private ExtChannelDiagItemT extChannelDiagItem;

        public ProfileExtChannelDiagClassifier(IGsdmlParserData data)
                                : base(data)
        {
        }

        public override ChannelError Handle(ChannelErrorParameters channelErrorParameters)
        {
            // Dereferenced without null checks because IsValid already required Name and Help.
            var errorTextId = extChannelDiagItem.Name.TextId.ValidateChannelDataTextId();
            var helpTextId = extChannelDiagItem.Help.TextId.ValidateChannelDataTextId();

            var errorText = Data.LanguageDictionary.GetLanguageString(errorTextId);
            var helpText = Data.LanguageDictionary.GetLanguageString(helpTextId);

            return new ChannelError(errorText, helpText);
        }

        public override bool IsValid(ChannelErrorParameters channelErrorParameters)
        {
            var containingItems = Data.Profile.GetProfileChannelDiagItems().GetProfileChannelItem(channelErrorParameters.ErrorType, channelErrorParameters.Api);
            extChannelDiagItem = containingItems?.ExtChannelDiagList?
                .Cast<ExtChannelDiagItemT>()
                .FirstOrDefault(p => p.ErrorType == channelErrorParameters.ExtErrorType);

            return extChannelDiagItem != null && extChannelDiagItem.Name != null && extChannelDiagItem.Help != null;
        }
    }
}
