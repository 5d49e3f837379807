/*
 * Handles a plain channel diagnosis: it finds the profile's channel diagnosis entry for the error
 * type and turns that entry's name and help text ids into language strings. IsValid stores the
 * entry in a field that Handle reads, so Handle only works after IsValid returned true on the same
 * instance.
 */
using Dorroro.Gsdml.ChannelErrors.Domain;
using Dorroro.Gsdml.Extensions;
using Dorroro.Gsdml.GsdmlParsers.Domain;

namespace Dorroro.Gsdml.ChannelErrors.ChannelErrorClassifiers
{
    public class ChannelDiagClassifier : ChannelErrorClassifier
    {
        private ChannelDiagItemT channelDiagItem;

        public ChannelDiagClassifier(IGsdmlParserData data)
            : base(data)
        {
        }

        public override ChannelError Handle(ChannelErrorParameters channelErrorParameters)
        {
            // Name or Help may be absent; the null-conditional then leaves the id null instead of
            // throwing.
            var errorTextId = channelDiagItem.Name?.TextId.ValidateChannelDataTextId();
            var helpTextId = channelDiagItem.Help?.TextId.ValidateChannelDataTextId();

            var errorText = Data.LanguageDictionary.GetLanguageString(errorTextId);
            var helpText = Data.LanguageDictionary.GetLanguageString(helpTextId);

            return new ChannelError(errorText, helpText);
        }

        public override bool IsValid(ChannelErrorParameters channelErrorParameters)
        {
            var channelDiagItems = Data.Profile.GetChannelDiagItems();
            // ExtErrorType is not consulted, so any extended error of this type falls back to the
            // base channel texts here.
            channelDiagItem = channelDiagItems.GetChannelItem(channelErrorParameters.ErrorType); 

            return channelDiagItem != null;
        }
    }
}
