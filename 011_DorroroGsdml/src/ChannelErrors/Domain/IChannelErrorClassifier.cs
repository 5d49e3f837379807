/*
 * Contract for one link in the diagnosis chain: it can be tested, handled, or passed on to the
 * registered successor.
 */
using Dorroro.Gsdml.GsdmlParsers.Domain;

namespace Dorroro.Gsdml.ChannelErrors.Domain
{
    public interface IChannelErrorClassifier
    {
        IGsdmlParserData Data { get; }

        IChannelErrorClassifier NextClassifier { get; }

        IChannelErrorClassifier RegisterNextClassifier(IChannelErrorClassifier nextClassifier);

        ChannelError Classify(ChannelErrorParameters channelErrorParameters);

        bool IsValid(ChannelErrorParameters channelErrorParameters);

        ChannelError Handle(ChannelErrorParameters channelErrorParameters);
    }
}
