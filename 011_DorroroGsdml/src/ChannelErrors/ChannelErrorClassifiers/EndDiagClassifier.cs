/*
 * Ends the classifier chain; it accepts every request and yields no error description.
 */
using Dorroro.Gsdml.ChannelErrors.Domain;
using Dorroro.Gsdml.GsdmlParsers.Domain;

namespace Dorroro.Gsdml.ChannelErrors.ChannelErrorClassifiers
{
    public class EndDiagClassifier: ChannelErrorClassifier
    {
        public EndDiagClassifier(IGsdmlParserData data)
                        : base(data)
        {
        }

        public override ChannelError Handle(ChannelErrorParameters channelErrorParameters)
        {
            // Returning null tells the caller that no earlier classifier knew the error.
            return null;
        }

        public override bool IsValid(ChannelErrorParameters channelErrorParameters)
        {
            return true;
        }
    }
}
