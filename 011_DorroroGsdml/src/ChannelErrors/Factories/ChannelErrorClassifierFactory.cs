/*
 * Builds the fixed classifier chain that all channel-error lookups go through.
 */
using Dorroro.Gsdml.ChannelErrors.ChannelErrorClassifiers;
using Dorroro.Gsdml.ChannelErrors.Domain;
using Dorroro.Gsdml.GsdmlParsers.Domain;

namespace Dorroro.Gsdml.ChannelErrors.Factories
{
    public class ChannelErrorClassifierFactory
    {
        public IChannelErrorClassifier Create(IGsdmlParserData data)
        {
            // Extended channel entries are tried before plain ones, so a specific ExtErrorType
            // text wins over its parent's. The profile variants follow, and EndDiagClassifier
            // closes the chain so Classify never reaches a null successor. All links share the
            // same parser data.
            var errorClassifier = (IChannelErrorClassifier)new ExtChannelDiagClassifier(data);
            errorClassifier.RegisterNextClassifier(new ChannelDiagClassifier(data))
                            .RegisterNextClassifier(new ProfileChannelDiagClassifier(data))
                            .RegisterNextClassifier(new ProfileExtChannelDiagClassifier(data))
                            .RegisterNextClassifier(new EndDiagClassifier(data));

            
            return errorClassifier;
        }
    }
}
