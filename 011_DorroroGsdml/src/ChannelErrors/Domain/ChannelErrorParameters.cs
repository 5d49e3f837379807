/*
 * Bundles the diagnosis lookup keys that every classifier in the chain reads.
 */
namespace Dorroro.Gsdml.ChannelErrors.Domain
{
    public class ChannelErrorParameters
    {
        public ChannelErrorParameters(ushort errorType, uint api)
        {
            ErrorType = errorType;
            Api = api;
        }

        public ChannelErrorParameters(ushort errorType, ushort extErrorType, uint api):this(errorType, api)
        {
            ExtErrorType = extErrorType;
        }

        public ushort ErrorType { get; private set; }
        /// <summary>
        /// Stays 0 when the two-argument constructor is used, so extended lookups then search for
        /// type 0.
        /// </summary>
        public ushort ExtErrorType { get; private set; }
        public uint Api { get; private set; }
    }
}
