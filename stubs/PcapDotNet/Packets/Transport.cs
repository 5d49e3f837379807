// Stand-in replacement of the PcapDotNet packet library, written for this project from its callers.
using System;
using PcapDotNet.Packets.IpV4;
using PcapDotNet.Packets.PnioCm;

namespace PcapDotNet.Packets.Transport
{
    public sealed class UdpDatagram : Datagram
    {
        private RpcDatagram rpc;

        internal UdpDatagram(byte[] buffer, int offset, int length)
            : base(buffer, offset, Math.Min(length, Bytes.ReadUShort(buffer, offset + 4, Endianity.Big)))
        {
            if (Length < 8)
            {
                // A datagram shorter than its 8-byte header throws here, unlike PcapDotNet, which
                // parses lazily and reports such a datagram through IsValid.
                throw new ArgumentException("UDP datagram too short");
            }
        }

        public ushort SourcePort => UShort(0);

        public ushort DestinationPort => UShort(2);

        public byte[] PayloadBuffer => Bytes.Copy(Buffer, StartOffset + 8, Length - 8);

        /// <summary>
        /// The connectionless DCE-RPC message this datagram carries, if any.
        /// </summary>
        public RpcDatagram Rpc => rpc ?? (rpc = RpcDatagram.TryParse(Buffer, StartOffset + 8, Length - 8));
    }

    /// <summary>
    /// A UDP header; the checksum over the IPv4 pseudo header is computed.
    /// </summary>
    public sealed class UdpLayer : Layer
    {
        public ushort SourcePort { get; set; }

        public ushort DestinationPort { get; set; }

        public override int Length => 8;

        protected internal override void Write(byte[] buffer, int offset, int payloadLength, ILayer previousLayer, ILayer nextLayer)
        {
            Bytes.Write(buffer, offset, SourcePort, Endianity.Big);
            Bytes.Write(buffer, offset + 2, DestinationPort, Endianity.Big);
            Bytes.Write(buffer, offset + 4, (ushort)(8 + payloadLength), Endianity.Big);
        }

        protected internal override void Finish(byte[] buffer, int offset, int payloadLength, ILayer previousLayer)
        {
            if (previousLayer is IpV4Layer ip)
            {
                int length = 8 + payloadLength;
                uint pseudo = (ip.Source.ToValue() >> 16) + (ip.Source.ToValue() & 0xFFFF) + (ip.Destination.ToValue() >> 16)
                              + (ip.Destination.ToValue() & 0xFFFF) + (uint)IpV4Protocol.Udp + (uint)length;
                ushort checksum = Bytes.Checksum(buffer, offset, length, pseudo);
                Bytes.Write(buffer, offset + 6, checksum == 0 ? (ushort)0xFFFF : checksum, Endianity.Big);
            }
        }
    }
}
