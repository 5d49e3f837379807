using System;

namespace Dorroro.PcapngProcessing
{
    /// <summary>
    /// One block of a pcapng file: its type and its body (without type and length fields).
    /// </summary>
    public class BlockBase
    {
        public BlockBase(uint blockType, byte[] body)
        {
            BlockType = blockType;
            Body = body;
        }

        public uint BlockType { get; }

        public byte[] Body { get; }
    }

    /// <summary>
    /// An Interface Description Block: the link type and the timestamp resolution of the packets
    /// captured on one interface.
    /// </summary>
    public class InterfaceDescriptionBlock : BlockBase
    {
        public const uint Type = 0x00000001;

        /// <summary>
        /// Option if_tsresol: the timestamp unit, 10^-n seconds, or 2^-n when the top bit is set.
        /// </summary>
        private const ushort TimestampResolutionOption = 9;

        public InterfaceDescriptionBlock(byte[] body, bool bigEndian)
            : base(Type, body)
        {
            LinkType = BlockReader.ReadUInt16(body, 0, bigEndian);
            SnapLength = BlockReader.ReadUInt32(body, 4, bigEndian);
            TimestampResolution = 6;

            // Options follow the fixed 8 bytes: code, length, value padded to 4 bytes.
            var offset = 8;
            while (offset + 4 <= body.Length)
            {
                var code = BlockReader.ReadUInt16(body, offset, bigEndian);
                var length = BlockReader.ReadUInt16(body, offset + 2, bigEndian);
                if (code == 0)
                {
                    break;
                }

                if (code == TimestampResolutionOption && length >= 1)
                {
                    TimestampResolution = body[offset + 4];
                }

                offset += 4 + ((length + 3) & ~3);
            }
        }

        public ushort LinkType { get; }

        public uint SnapLength { get; }

        public byte TimestampResolution { get; }

        /// <summary>
        /// Whether the timestamps of this interface count nanoseconds.
        /// </summary>
        public bool IsNanosecondResolution => TimestampResolution == 9;

        /// <summary>
        /// Converts a raw timestamp of this interface to nanoseconds.
        /// </summary>
        public long ToNanoseconds(ulong timestamp)
        {
            if ((TimestampResolution & 0x80) != 0)
            {
                var unitsPerSecond = Math.Pow(2, TimestampResolution & 0x7F);
                return (long)(timestamp / unitsPerSecond * 1e9);
            }

            var exponent = TimestampResolution;
            return exponent <= 9 ? (long)timestamp * (long)Math.Pow(10, 9 - exponent) : (long)(timestamp / Math.Pow(10, exponent - 9));
        }
    }

    /// <summary>
    /// A packet block: the captured frame with its raw timestamp.
    /// </summary>
    public abstract class PacketBlockBase : BlockBase
    {
        protected PacketBlockBase(uint blockType, byte[] body, bool bigEndian)
            : base(blockType, body)
        {
            InterfaceId = BlockReader.ReadUInt32(body, 0, bigEndian);
            Timestamp = ((ulong)BlockReader.ReadUInt32(body, 4, bigEndian) << 32) | BlockReader.ReadUInt32(body, 8, bigEndian);
            var capturedLength = (int)BlockReader.ReadUInt32(body, 12, bigEndian);
            OriginalLength = BlockReader.ReadUInt32(body, 16, bigEndian);
            Data = new byte[capturedLength];
            Array.Copy(body, 20, Data, 0, capturedLength);
        }

        public uint InterfaceId { get; }

        /// <summary>
        /// The raw timestamp, in the unit of the packet's interface.
        /// </summary>
        public ulong Timestamp { get; }

        public uint OriginalLength { get; }

        public byte[] Data { get; }

        protected static DateTime FromNanoseconds(long nanoseconds)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddTicks(nanoseconds / 100).ToLocalTime();
        }
    }

    /// <summary>
    /// An Enhanced Packet Block whose interface counts in any unit but nanoseconds.
    /// </summary>
    public class EnhancedPacketBlock : PacketBlockBase
    {
        public const uint Type = 0x00000006;

        public EnhancedPacketBlock(byte[] body, bool bigEndian)
            : base(Type, body, bigEndian)
        {
        }

        /// <summary>
        /// Nanoseconds since 1970; without an interface description the default unit, microseconds, applies.
        /// </summary>
        public long GetTimestampInNanoseconds(InterfaceDescriptionBlock interfaceDescription)
        {
            return interfaceDescription != null ? interfaceDescription.ToNanoseconds(Timestamp) : (long)Timestamp * 1000;
        }

        public DateTime GetTimestamp(InterfaceDescriptionBlock interfaceDescription)
        {
            return FromNanoseconds(GetTimestampInNanoseconds(interfaceDescription));
        }
    }

    /// <summary>
    /// An Enhanced Packet Block of an interface whose timestamps count nanoseconds.
    /// </summary>
    public class NanosecondPacketBlock : PacketBlockBase
    {
        public NanosecondPacketBlock(byte[] body, bool bigEndian)
            : base(EnhancedPacketBlock.Type, body, bigEndian)
        {
        }

        public long GetTimestampInNanoseconds()
        {
            return (long)Timestamp;
        }

        /// <summary>
        /// The interface is not needed: the unit is known.
        /// </summary>
        public DateTime GetTimestamp(InterfaceDescriptionBlock interfaceDescription)
        {
            return FromNanoseconds(GetTimestampInNanoseconds());
        }
    }
}
