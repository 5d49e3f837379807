// Stand-in replacement of the PcapDotNet packet library, written for this project from its callers.
using System;

namespace PcapDotNet.Packets.Icmp
{
    public enum IcmpMessageType : byte
    {
        EchoReply = 0,
        DestinationUnreachable = 3,
        Echo = 8
    }

    public sealed class IcmpDatagram : Datagram
    {
        internal IcmpDatagram(byte[] buffer, int offset, int length)
            : base(buffer, offset, length)
        {
            if (Length < 8)
            {
                throw new ArgumentException("ICMP message too short");
            }
        }

        public IcmpMessageType MessageType => (IcmpMessageType)this[0];

        /// <summary>
        /// Echo identifier (echo and echo reply only).
        /// </summary>
        public ushort Identifier => UShort(4);

        public ushort SequenceNumber => UShort(6);

        public byte[] Payload => Bytes.Copy(Buffer, StartOffset + 8, Length - 8);
    }

    /// <summary>
    /// An ICMP echo request; the checksum covers the payload layers that follow.
    /// </summary>
    public class IcmpEchoLayer : Layer
    {
        public ushort Identifier { get; set; }

        public ushort SequenceNumber { get; set; }

        internal virtual IcmpMessageType MessageType => IcmpMessageType.Echo;

        public override int Length => 8;

        protected internal override void Write(byte[] buffer, int offset, int payloadLength, ILayer previousLayer, ILayer nextLayer)
        {
            buffer[offset] = (byte)MessageType;
            Bytes.Write(buffer, offset + 4, Identifier, Endianity.Big);
            Bytes.Write(buffer, offset + 6, SequenceNumber, Endianity.Big);
        }

        protected internal override void Finish(byte[] buffer, int offset, int payloadLength, ILayer previousLayer)
        {
            Bytes.Write(buffer, offset + 2, Bytes.Checksum(buffer, offset, 8 + payloadLength), Endianity.Big);
        }
    }

    public sealed class IcmpEchoReplyLayer : IcmpEchoLayer
    {
        internal override IcmpMessageType MessageType => IcmpMessageType.EchoReply;
    }
}
