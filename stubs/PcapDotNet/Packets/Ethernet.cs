// Stand-in replacement of the PcapDotNet packet library, written for this project from its callers.
using System;
using System.Globalization;
using System.Linq;
using PcapDotNet.Packets.Arp;
using PcapDotNet.Packets.IpV4;
using PcapDotNet.Packets.Lldp;
using PcapDotNet.Packets.Pn;

namespace PcapDotNet.Packets.Ethernet
{
    public enum EthernetType : ushort
    {
        None = 0,
        IpV4 = 0x0800,
        Arp = 0x0806,
        QTag = 0x8100,
        VLanTaggedFrame = 0x8100,
        Profinet = 0x8892,
        DiscoveryProtocol = 0x88CC
    }

    /// <summary>
    /// A 48-bit hardware address; text form is "01:0E:CF:00:00:00".
    /// </summary>
    public struct MacAddress : IEquatable<MacAddress>
    {
        private readonly ulong value;

        public MacAddress(string address)
        {
            var parts = (address ?? string.Empty).Split(':', '-');
            if (parts.Length != 6)
            {
                throw new ArgumentException("Not a MAC address: " + address, nameof(address));
            }
            value = parts.Aggregate(0UL, (v, p) => v << 8 | byte.Parse(p, NumberStyles.HexNumber, CultureInfo.InvariantCulture));
        }

        internal MacAddress(byte[] buffer, int offset)
        {
            value = 0;
            for (int i = 0; i < 6; i++)
            {
                value = value << 8 | buffer[offset + i];
            }
        }

        internal void Write(byte[] buffer, int offset)
        {
            for (int i = 0; i < 6; i++)
            {
                buffer[offset + i] = (byte)(value >> (8 * (5 - i)));
            }
        }

        /// <summary>
        /// Multicast or broadcast.
        /// </summary>
        internal bool IsGroup => (value >> 40 & 1) != 0;

        public bool Equals(MacAddress other) => value == other.value;

        public override bool Equals(object obj) => obj is MacAddress other && Equals(other);

        public override int GetHashCode() => value.GetHashCode();

        public static bool operator ==(MacAddress a, MacAddress b) => a.Equals(b);

        public static bool operator !=(MacAddress a, MacAddress b) => !a.Equals(b);

        public override string ToString()
        {
            var bytes = new byte[6];
            Write(bytes, 0);
            return string.Join(":", bytes.Select(b => b.ToString("X2", CultureInfo.InvariantCulture)));
        }
    }

    /// <summary>
    /// The part of an Ethernet frame after the type field, shared by plain and VLAN-tagged frames.
    /// </summary>
    public abstract class EthernetBaseDatagram : Datagram
    {
        private PnDatagram pn;
        private ArpDatagram arp;
        private IpV4Datagram ipV4;
        private LldpDatagram lldp;

        internal EthernetBaseDatagram(byte[] buffer, int offset, int length)
            : base(buffer, offset, length)
        {
        }

        public abstract EthernetType EtherType { get; }

        internal abstract int HeaderLength { get; }

        public PnDatagram Pn => EtherType != EthernetType.Profinet ? null : pn ?? (pn = Payload(l => new PnDatagram(Buffer, StartOffset + HeaderLength, l)));

        public ArpDatagram Arp => EtherType != EthernetType.Arp ? null : arp ?? (arp = Payload(l => new ArpDatagram(Buffer, StartOffset + HeaderLength, l)));

        public IpV4Datagram IpV4 => EtherType != EthernetType.IpV4 ? null : ipV4 ?? (ipV4 = Payload(l => new IpV4Datagram(Buffer, StartOffset + HeaderLength, l)));

        public LldpDatagram Lldp => EtherType != EthernetType.DiscoveryProtocol ? null : lldp ?? (lldp = Payload(l => new LldpDatagram(Buffer, StartOffset + HeaderLength, l)));

        private T Payload<T>(Func<int, T> create) where T : class => Length < HeaderLength ? null : Parse(() => create(Length - HeaderLength));
    }

    public sealed class EthernetDatagram : EthernetBaseDatagram
    {
        private VLanTaggedFrameDatagram vLanTaggedFrame;

        internal EthernetDatagram(byte[] buffer, int offset, int length)
            : base(buffer, offset, length)
        {
        }

        public MacAddress Destination => new MacAddress(Buffer, StartOffset);

        public MacAddress Source => new MacAddress(Buffer, StartOffset + 6);

        public override EthernetType EtherType => Length < 14 ? EthernetType.None : (EthernetType)UShort(12);

        internal override int HeaderLength => 14;

        public VLanTaggedFrameDatagram VLanTaggedFrame =>
            EtherType != EthernetType.QTag || Length < 18 ? null : vLanTaggedFrame ?? (vLanTaggedFrame = new VLanTaggedFrameDatagram(Buffer, StartOffset + 14, Length - 14));
    }

    /// <summary>
    /// The 802.1Q tag (priority and VLAN id) and the frame it carries.
    /// </summary>
    public sealed class VLanTaggedFrameDatagram : EthernetBaseDatagram
    {
        internal VLanTaggedFrameDatagram(byte[] buffer, int offset, int length)
            : base(buffer, offset, length)
        {
        }

        public override EthernetType EtherType => (EthernetType)UShort(2);

        internal override int HeaderLength => 4;
    }

    /// <summary>
    /// Layers that can follow an Ethernet header name the type they need.
    /// </summary>
    internal interface IEthernetNextLayer
    {
        EthernetType PreviousLayerEtherType { get; }
    }

    public sealed class EthernetLayer : Layer
    {
        public MacAddress Source { get; set; }

        public MacAddress Destination { get; set; }

        /// <summary>
        /// None takes the type from the next layer.
        /// </summary>
        public EthernetType EtherType { get; set; }

        public override int Length => 14;

        protected internal override void Write(byte[] buffer, int offset, int payloadLength, ILayer previousLayer, ILayer nextLayer)
        {
            Destination.Write(buffer, offset);
            Source.Write(buffer, offset + 6);
            var type = EtherType != EthernetType.None ? EtherType : (nextLayer as IEthernetNextLayer)?.PreviousLayerEtherType ?? EthernetType.None;
            Bytes.Write(buffer, offset + 12, (ushort)type, Endianity.Big);
        }
    }
}
