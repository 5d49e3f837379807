// Stand-in replacement of the PcapDotNet packet library, written for this project from its callers.
using PcapDotNet.Packets.Ethernet;
using PcapDotNet.Packets.IpV4;

namespace PcapDotNet.Packets.Arp
{
    public enum ArpOperation : ushort
    {
        Request = 1,
        Reply = 2
    }

    /// <summary>
    /// An ARP message for IPv4 over Ethernet.
    /// </summary>
    public sealed class ArpDatagram : Datagram
    {
        internal ArpDatagram(byte[] buffer, int offset, int length)
            : base(buffer, offset, length)
        {
            // Throws on fewer than 28 bytes. PcapDotNet instead builds the datagram and reports
            // this through IsValid.
            if (Length < 28)
            {
                throw new System.ArgumentException("ARP message too short");
            }
        }

        public ushort HardwareType => UShort(0);

        public EthernetType ProtocolType => (EthernetType)UShort(2);

        public byte HardwareLength => this[4];

        public byte ProtocolLength => this[5];

        public ArpOperation Operation => (ArpOperation)UShort(6);

        public MacAddress SenderHardwareMacAddress => new MacAddress(Buffer, StartOffset + 8);

        public IpV4Address SenderProtocolIpV4Address => new IpV4Address(UInt(14));

        public MacAddress TargetHardwareMacAddress => new MacAddress(Buffer, StartOffset + 18);

        public IpV4Address TargetProtocolIpV4Address => new IpV4Address(UInt(24));
    }

    public sealed class ArpLayer : Layer, IEthernetNextLayer
    {
        public ArpOperation Operation { get; set; }

        public MacAddress SenderHardwareMacAddress { get; set; }

        public IpV4Address SenderProtocolIpV4Address { get; set; }

        public MacAddress TargetHardwareMacAddress { get; set; }

        public IpV4Address TargetProtocolIpV4Address { get; set; }

        public override int Length => 28;

        EthernetType IEthernetNextLayer.PreviousLayerEtherType => EthernetType.Arp;

        protected internal override void Write(byte[] buffer, int offset, int payloadLength, ILayer previousLayer, ILayer nextLayer)
        {
            Bytes.Write(buffer, offset, (ushort)1, Endianity.Big);
            Bytes.Write(buffer, offset + 2, (ushort)EthernetType.IpV4, Endianity.Big);
            buffer[offset + 4] = 6;
            buffer[offset + 5] = 4;
            Bytes.Write(buffer, offset + 6, (ushort)Operation, Endianity.Big);
            SenderHardwareMacAddress.Write(buffer, offset + 8);
            Bytes.Write(buffer, offset + 14, SenderProtocolIpV4Address.ToValue(), Endianity.Big);
            TargetHardwareMacAddress.Write(buffer, offset + 18);
            Bytes.Write(buffer, offset + 24, TargetProtocolIpV4Address.ToValue(), Endianity.Big);
        }
    }
}
