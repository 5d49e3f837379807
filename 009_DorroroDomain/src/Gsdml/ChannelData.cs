/*
 * Holds a channel's bit offset and bit length as plain settable values.
 */
using Velteza.Gsdml.Domain.Interfaces;

namespace Dorroro.Domain.Gsdml
{
    public class ChannelData : IGsdmlChannelData
    {
        public ushort BitLength { get; set; }
        public ushort BitOffset { get; set; }
    }
}
