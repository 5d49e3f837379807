/*
 * Holds a channel quality setting: a bit offset, a direction flag and a format byte. The explicit
 * IGsdmlChannelQuality.Format reads and writes the same public property.
 */
using Velteza.Gsdml.Domain.Interfaces;

namespace Dorroro.Domain.Gsdml
{
    public class ChannelQuality : IGsdmlChannelQuality
    {
        public ushort BitOffset { get; set; }
        public bool OppositeDirection { get; set; }
        public byte Format { get; set; }

        byte IGsdmlChannelQuality.Format
        {
            get
            {
                return this.Format;
            }
            set
            {
                this.Format = value;
            }
        }
    }
}
