// Stand-in replacement of the PcapDotNet packet library, written for this project from its callers.
using System;
using System.Globalization;
using System.Linq;
using PcapDotNet.Packets.Ethernet;
using PcapDotNet.Packets.Icmp;
using PcapDotNet.Packets.Transport;

namespace PcapDotNet.Packets.IpV4
{
    public enum IpV4Protocol : byte
    {
        InternetControlMessageProtocol = 1,
        Udp = 17,
        Reserved = 255
    }

    /// <summary>
    /// An IPv4 address; text form is dotted decimal.
    /// </summary>
    public struct IpV4Address : IEquatable<IpV4Address>
    {
        private readonly uint value;

        public IpV4Address(uint value)
        {
            this.value = value;
        }

        public IpV4Address(string address)
        {
            var parts = (address ?? string.Empty).Split('.');
            if (parts.Length != 4)
            {
                throw new ArgumentException("Not an IPv4 address: " + address, nameof(address));
            }
            value = parts.Aggregate(0U, (v, p) => v << 8 | byte.Parse(p, CultureInfo.InvariantCulture));
        }

        public static IpV4Address Zero => new IpV4Address(0);

        public uint ToValue() => value;

        public bool Equals(IpV4Address other) => value == other.value;

        public override bool Equals(object obj) => obj is IpV4Address other && Equals(other);

        public override int GetHashCode() => value.GetHashCode();

        public static bool operator ==(IpV4Address a, IpV4Address b) => a.Equals(b);

        public static bool operator !=(IpV4Address a, IpV4Address b) => !a.Equals(b);

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}", value >> 24, (value >> 16) & 0xFF, (value >> 8) & 0xFF, value & 0xFF);
    }

    public sealed class IpV4Datagram : Datagram
    {
        private UdpDatagram udp;
        private IcmpDatagram icmp;

        internal IpV4Datagram(byte[] buffer, int offset, int length)
            : base(buffer, offset, Math.Min(length, Bytes.ReadUShort(buffer, offset + 2, Endianity.Big)))
        {
            if (Length < 20 || this[0] >> 4 != 4 || HeaderLength > Length)
            {
                throw new ArgumentException("Not an IPv4 datagram");
            }
        }

        private int HeaderLength => (this[0] & 0x0F) * 4;

        public IpV4Protocol Protocol => (IpV4Protocol)this[9];

        public IpV4Address Source => new IpV4Address(UInt(12));

        public IpV4Address Destination => new IpV4Address(UInt(16));

        public UdpDatagram Udp => Protocol != IpV4Protocol.Udp ? null : udp ?? (udp = Parse(() => new UdpDatagram(Buffer, StartOffset + HeaderLength, Length - HeaderLength)));

        public IcmpDatagram Icmp => Protocol != IpV4Protocol.InternetControlMessageProtocol ? null : icmp ?? (icmp = Parse(() => new IcmpDatagram(Buffer, StartOffset + HeaderLength, Length - HeaderLength)));
    }

    /// <summary>
    /// A 20-byte IPv4 header; the protocol comes from the next layer and the checksum is computed.
    /// </summary>
    public sealed class IpV4Layer : Layer, IEthernetNextLayer
    {
        private static int nextIdentification;

        public IpV4Layer()
        {
            Ttl = 128;
            Identification = (ushort)System.Threading.Interlocked.Increment(ref nextIdentification);
        }

        public IpV4Address Source { get; set; }

        public IpV4Address Destination { get; set; }

        public byte Ttl { get; set; }

        public ushort Identification { get; set; }

        public override int Length => 20;

        EthernetType IEthernetNextLayer.PreviousLayerEtherType => EthernetType.IpV4;

        protected internal override void Write(byte[] buffer, int offset, int payloadLength, ILayer previousLayer, ILayer nextLayer)
        {
            buffer[offset] = 0x45;
            Bytes.Write(buffer, offset + 2, (ushort)(20 + payloadLength), Endianity.Big);
            Bytes.Write(buffer, offset + 4, Identification, Endianity.Big);
            buffer[offset + 8] = Ttl;
            buffer[offset + 9] = (byte)(nextLayer is IcmpEchoLayer ? IpV4Protocol.InternetControlMessageProtocol : IpV4Protocol.Udp);
            Bytes.Write(buffer, offset + 12, Source.ToValue(), Endianity.Big);
            Bytes.Write(buffer, offset + 16, Destination.ToValue(), Endianity.Big);
            Bytes.Write(buffer, offset + 10, Bytes.Checksum(buffer, offset, 20), Endianity.Big);
        }
    }
}
