/*
 * Resolves profile-specific channel diagnoses chosen by ErrorType together with Api. IsValid
 * accepts only a profile entry that has both a name and help, and stores it for Handle. Handle
 * starts from that entry's texts and replaces them with a more specific nested entry when one
 * matches ExtErrorType. The text ids are then looked up in the language dictionary.
 */
using System.Linq;
using Dorroro.Gsdml.ChannelErrors.Domain;
using Dorroro.Gsdml.Extensions;
using Dorroro.Gsdml.GsdmlParsers.Domain;

namespace Dorroro.Gsdml.ChannelErrors.ChannelErrorClassifiers
{
    public class ProfileChannelDiagClassifier : ChannelErrorClassifier
    {
        private ProfileChannelDiagItemT profileChannelDiagItem;

        public ProfileChannelDiagClassifier(IGsdmlParserData data)
            : base(data)
        {
        }

        public override ChannelError Handle(ChannelErrorParameters channelErrorParameters)
        {
            var errorTextId = profileChannelDiagItem.Name?.TextId.ValidateChannelDataTextId();
            var helpTextId = profileChannelDiagItem.Help?.TextId.ValidateChannelDataTextId();

            // get the ExtChannelDiagItem for more specific texts
            var extChannelDiag = profileChannelDiagItem.ExtChannelDiagList?.FirstOrDefault(p =>
                                                (p is ExtChannelDiagItemT item && item.ErrorType == channelErrorParameters.ExtErrorType)
                                             || (p is ProfileChannelDiagItemT pitem && pitem.ErrorType == channelErrorParameters.ExtErrorType));

            // A match replaces both ids, even when the nested entry lacks a Name or Help, which
            // leaves that id null.
            if (extChannelDiag is ExtChannelDiagItemT eitem)
            {
                errorTextId = eitem.Name?.TextId.ValidateChannelDataTextId();
                helpTextId = eitem.Help?.TextId.ValidateChannelDataTextId();
            }

            if (extChannelDiag is ProfileChannelDiagItemT pitem2)
            {
                errorTextId = pitem2.Name?.TextId.ValidateChannelDataTextId();
                helpTextId = pitem2.Help?.TextId.ValidateChannelDataTextId();
            }

            var errorText = Data.LanguageDictionary.GetLanguageString(errorTextId);
            var helpText = Data.LanguageDictionary.GetLanguageString(helpTextId);

            return new ChannelError(errorText, helpText);
        }

        public override bool IsValid(ChannelErrorParameters channelErrorParameters)
        {
            var profileChannelDiagItems = Data.Profile.GetProfileChannelDiagItems();
            profileChannelDiagItem = profileChannelDiagItems.GetProfileChannelItem(channelErrorParameters.ErrorType, channelErrorParameters.Api);

            // Requiring Name and Help here lets the parent's ids in Handle come from a complete
            // entry.
            return profileChannelDiagItem != null && profileChannelDiagItem.Name != null && profileChannelDiagItem.Help != null;
        }
    }
}
