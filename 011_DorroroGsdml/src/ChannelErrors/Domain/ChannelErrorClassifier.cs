/*
 * Base of a chain of responsibility: Classify asks each classifier in turn whether it recognizes
 * the parameters. The first one that does produces the ChannelError. Subclasses keep the entry
 * found in IsValid for Handle to use, so the two calls must stay paired in that order.
 */
using Dorroro.Gsdml.GsdmlParsers.Domain;

namespace Dorroro.Gsdml.ChannelErrors.Domain
{
    public abstract class ChannelErrorClassifier : IChannelErrorClassifier
    {
        public IGsdmlParserData Data { get; private set; }

        public IChannelErrorClassifier NextClassifier { get; private set; }

        protected ChannelErrorClassifier(IGsdmlParserData data)
        {
            Data = data;
        }

        public IChannelErrorClassifier RegisterNextClassifier(IChannelErrorClassifier nextClassifier)
        {
            // Returning the argument rather than this lets registrations chain fluently down the
            // list instead of all hanging off the head.
            NextClassifier = nextClassifier;
            return nextClassifier;
        }

        public ChannelError Classify(ChannelErrorParameters channelErrorParameters)
        {
            if (IsValid(channelErrorParameters))
            {
                return Handle(channelErrorParameters);
            }

            // A classifier that rejects the parameters and has no successor throws here, so every
            // chain needs a terminal classifier that accepts everything.
            return NextClassifier.Classify(channelErrorParameters);
        }

        /// <summary>
        /// Is this the right classifier?
        /// </summary>
        /// <param name="channelErrorParameters"></param>
        /// <returns></returns>
        public abstract bool IsValid(ChannelErrorParameters channelErrorParameters);

        /// <summary>
        /// Runs the classification from this classifier
        /// </summary>
        /// <param name="channelErrorParameters"></param>
        /// <returns></returns>
        public abstract ChannelError Handle(ChannelErrorParameters channelErrorParameters);
    }
}
