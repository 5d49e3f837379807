// Stand-in for a PROFINET device on the network (simulated from the stand-in network file), written for this project.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PcapDotNet.Packets;
using PcapDotNet.Packets.Arp;
using PcapDotNet.Packets.Ethernet;
using PcapDotNet.Packets.Icmp;
using PcapDotNet.Packets.IpV4;
using PcapDotNet.Packets.Lldp;
using PcapDotNet.Packets.Pn;
using PcapDotNet.Packets.PnDcp;
using PcapDotNet.Packets.PnioCm;
using PcapDotNet.Packets.Transport;

namespace PcapDotNet.StandIn
{
    public sealed class StandInModule
    {
        internal StandInModule(ushort slot, uint ident)
        {
            Slot = slot;
            Ident = ident;
        }

        public ushort Slot { get; }

        public uint Ident { get; }

        /// <summary>
        /// Order and serial number of the module's I&amp;M0; null takes the device's.
        /// </summary>
        public string OrderNumber { get; internal set; }

        public string SerialNumber { get; internal set; }

        /// <summary>
        /// Subslot number and submodule ident number.
        /// </summary>
        public IList<Tuple<ushort, uint>> Submodules { get; } = new List<Tuple<ushort, uint>>();
    }

    public sealed class StandInPort
    {
        internal StandInPort(string id, MacAddress macAddress)
        {
            Id = id;
            MacAddress = macAddress;
        }

        public string Id { get; }

        public MacAddress MacAddress { get; }

        /// <summary>
        /// The neighbour as the file names it: a device name, "pc" or any other name.
        /// </summary>
        public string PeerChassis { get; internal set; }

        public string PeerPort { get; internal set; }

        public MacAddress? PeerMac { get; internal set; }

        /// <summary>
        /// The power budget in tenths of a dB of a fibre-optic port; null for a copper port.
        /// </summary>
        public uint? PowerBudget { get; internal set; }

        /// <summary>
        /// The neighbour when it is a device of the stand-in network.
        /// </summary>
        public StandInDevice Peer { get; internal set; }

        public bool IsPcLink => string.Equals(PeerChassis, "pc", StringComparison.OrdinalIgnoreCase);

        public bool IsLinkUp => !string.IsNullOrEmpty(PeerChassis);

        /// <summary>
        /// The chassis and port id of the last LLDP frame this computer sent on the link.
        /// </summary>
        internal string PcChassisId { get; set; }

        internal string PcPortId { get; set; }

        /// <summary>
        /// The neighbour's chassis id (its name of station) as LLDP reports it; empty when unknown.
        /// </summary>
        public string RemoteChassisId =>
            Peer != null ? Peer.ChassisId : IsPcLink ? PcChassisId ?? string.Empty : PeerChassis ?? string.Empty;

        public string RemotePortId
        {
            get
            {
                if (Peer != null)
                {
                    return Peer.Ports.FirstOrDefault(p => p.Id == PeerPort)?.LldpPortId ?? PeerPort;
                }
                return IsPcLink ? PcPortId ?? string.Empty : PeerPort ?? string.Empty;
            }
        }

        public MacAddress? RemoteMacAddress =>
            Peer != null ? Peer.Ports.FirstOrDefault(p => p.Id == PeerPort)?.MacAddress ?? Peer.MacAddress
            : IsPcLink ? (PcChassisId != null ? StandInNetwork.PcMacAddress : (MacAddress?)null) : PeerMac;

        internal StandInDevice Device { get; set; }

        /// <summary>
        /// The port id in LLDP: "port-001.name-of-station" once the device has a name.
        /// </summary>
        public string LldpPortId => string.IsNullOrEmpty(Device?.NameOfStation) ? Id : Id + "." + Device.NameOfStation;
    }

    /// <summary>
    /// A simulated PROFINET device. It keeps what DCP set requests and record writes change.
    /// </summary>
    public sealed partial class StandInDevice
    {
        private static readonly MacAddress DcpMulticast = new MacAddress("01:0E:CF:00:00:00");
        private static readonly MacAddress LldpMulticast = new MacAddress("01:80:C2:00:00:0E");

        internal StandInDevice(MacAddress macAddress)
        {
            MacAddress = macAddress;
        }

        public MacAddress MacAddress { get; }

        /// <summary>
        /// The device's element in the stand-in network file, for stand-ins that read more of it.
        /// </summary>
        public System.Xml.Linq.XElement Entry { get; internal set; }

        public string NameOfStation { get; internal set; }

        public IpV4Address IpAddress { get; internal set; }

        public IpV4Address SubnetMask { get; internal set; }

        public IpV4Address Gateway { get; internal set; }

        public ushort VendorId { get; internal set; }

        public ushort DeviceId { get; internal set; }

        /// <summary>
        /// DCP role bits: 1 IO device, 2 IO controller, 4 multidevice, 8 supervisor.
        /// </summary>
        public byte Role { get; internal set; }

        public ushort Instance { get; internal set; }

        /// <summary>
        /// The device type text (DCP device vendor value).
        /// </summary>
        public string VendorName { get; internal set; }

        public string OrderNumber { get; internal set; }

        public string SerialNumber { get; internal set; }

        public ushort HardwareRevision { get; internal set; }

        public string SoftwareRevision { get; internal set; }

        /// <summary>
        /// I&amp;M1 function and location, I&amp;M2 date and I&amp;M3 descriptor.
        /// </summary>
        public string Function { get; internal set; }

        public string Location { get; internal set; }

        public string Date { get; internal set; }

        public string Descriptor { get; internal set; }

        /// <summary>
        /// How often a DCP signal request (flash the LED) came.
        /// </summary>
        public int SignalCount { get; private set; }

        public IList<StandInPort> Ports { get; } = new List<StandInPort>();

        public IList<StandInModule> Modules { get; } = new List<StandInModule>();

        /// <summary>
        /// The LLDP chassis id: the name of station, or the MAC address while unnamed.
        /// </summary>
        public string ChassisId => string.IsNullOrEmpty(NameOfStation) ? MacAddress.ToString() : NameOfStation;

        private ushort DapSlot => Modules.Min(m => m.Slot);

        /// <summary>
        /// The answers of this device to a frame on the network.
        /// </summary>
        internal IList<Packet> Handle(Packet frame)
        {
            var answers = new List<Packet>();
            var ethernet = frame.Ethernet;
            if (ethernet.Length < 14 || ethernet.Source == MacAddress || Ports.Any(p => p.MacAddress == ethernet.Source))
            {
                return answers;
            }
            bool toMe = ethernet.Destination == MacAddress || Ports.Any(p => p.MacAddress == ethernet.Destination);
            if (!toMe && !ethernet.Destination.IsGroup)
            {
                return answers;
            }
            switch (ethernet.EtherType)
            {
                case EthernetType.Profinet:
                    AnswerDcp(ethernet, toMe, answers);
                    AnswerCyclic(ethernet, toMe, answers);
                    break;
                case EthernetType.Arp:
                    AnswerArp(ethernet, answers);
                    break;
                case EthernetType.DiscoveryProtocol:
                    AnswerLldp(ethernet, answers);
                    break;
                case EthernetType.IpV4:
                    if (toMe)
                    {
                        AnswerIp(ethernet, answers);
                    }
                    break;
            }
            return answers;
        }

        private EthernetLayer Ethernet(MacAddress destination, MacAddress? source = null) =>
            new EthernetLayer { Source = source ?? MacAddress, Destination = destination };

        private void AnswerDcp(EthernetDatagram ethernet, bool toMe, List<Packet> answers)
        {
            var pn = ethernet.Pn;
            var identify = pn?.DcpIdentReq;
            if (identify != null && (toMe || ethernet.Destination == DcpMulticast)
                && identify.ServiceId == DcpServiceId.Identify && identify.ServiceType == DcpServiceType.Request && identify.Blocks.All(Matches))
            {
                // The answer goes out at once, even to a multicast identify, whereas a PROFINET
                // device waits a random time within the request's response delay before it
                // answers.
                answers.Add(Dcp(ethernet.Source, PnioFrameId.DCPIdentifyOrHello, DcpServiceId.Identify, identify.Xid, IdentifyBlocks()));
            }
            var set = pn?.DcpGetSet;
            if (set != null && toMe && set.ServiceId == DcpServiceId.Set && set.ServiceType == DcpServiceType.Request)
            {
                var results = set.Blocks.Select(b => new PnDcpLayerBlock(DcpOption.Control, 4, null, new[] { (byte)b.Option, b.Suboption, (byte)Apply(b) })).ToList();
                answers.Add(Dcp(ethernet.Source, PnioFrameId.DCPGetOrSet, DcpServiceId.Set, set.Xid, results));
            }
        }

        private Packet Dcp(MacAddress destination, PnioFrameId frameId, DcpServiceId service, uint xid, IEnumerable<PnDcpLayerBlock> blocks)
        {
            var dcp = new PnDcpLayer { ServiceId = service, ServiceType = DcpServiceType.ResponseSuccess, Xid = xid };
            foreach (var block in blocks)
            {
                dcp.Blocks.Add(block);
            }
            return new PacketBuilder(Ethernet(destination), new PnLayer { FrameId = frameId }, dcp).Build(DateTime.Now);
        }

        /// <summary>
        /// Whether a filter block of an identify request selects this device.
        /// </summary>
        private bool Matches(PnDcpBlock filter)
        {
            var text = Encoding.ASCII.GetString(filter.Data);
            switch (((byte)filter.Option << 8) | filter.Suboption)
            {
                case 0xFFFF:
                    return true;
                case 0x0201:
                    return text == VendorName;
                case 0x0202:
                    return string.Equals(text, NameOfStation, StringComparison.OrdinalIgnoreCase) && NameOfStation.Length > 0;
                case 0x0203:
                    return filter.Data.Length >= 4 && Bytes.ReadUShort(filter.Data, 0, Endianity.Big) == VendorId && Bytes.ReadUShort(filter.Data, 2, Endianity.Big) == DeviceId;
                case 0x0204:
                    return filter.Data.Length >= 1 && (filter.Data[0] & Role) != 0;
                case 0x0102:
                    return filter.Data.Length >= 4 && Bytes.ReadUInt(filter.Data, 0, Endianity.Big) == IpAddress.ToValue();
                default:
                    return false;
            }
        }

        private IEnumerable<PnDcpLayerBlock> IdentifyBlocks()
        {
            var ip = new byte[12];
            Bytes.Write(ip, 0, IpAddress.ToValue(), Endianity.Big);
            Bytes.Write(ip, 4, SubnetMask.ToValue(), Endianity.Big);
            Bytes.Write(ip, 8, Gateway.ToValue(), Endianity.Big);
            var options = new byte[] { 1, 1, 1, 2, 2, 1, 2, 2, 2, 3, 2, 4, 2, 5, 2, 7, 3, 61, 5, 1, 5, 2, 5, 3, 5, 4, 5, 5, 5, 6 };
            yield return new PnDcpLayerBlock(DcpOption.DeviceProperties, 5, 0, options);
            yield return new PnDcpLayerBlock(DcpOption.DeviceProperties, 1, 0, Encoding.ASCII.GetBytes(VendorName));
            yield return new PnDcpLayerBlock(DcpOption.DeviceProperties, 2, 0, Encoding.ASCII.GetBytes(NameOfStation));
            yield return new PnDcpLayerBlock(DcpOption.DeviceProperties, 3, 0, new[] { (byte)(VendorId >> 8), (byte)VendorId, (byte)(DeviceId >> 8), (byte)DeviceId });
            yield return new PnDcpLayerBlock(DcpOption.DeviceProperties, 4, 0, new[] { Role, (byte)0 });
            yield return new PnDcpLayerBlock(DcpOption.DeviceProperties, 7, 0, new[] { (byte)(Instance >> 8), (byte)Instance });
            yield return new PnDcpLayerBlock(DcpOption.Ip, 2, (ushort)(IpAddress.ToValue() != 0 ? 1 : 0), ip);
        }

        /// <summary>
        /// Carries out one block of a set request.
        /// </summary>
        private DcpBlockError Apply(PnDcpBlock block)
        {
            switch (((byte)block.Option << 8) | block.Suboption)
            {
                case 0x0102:
                    if (block.Data.Length < 12)
                    {
                        return DcpBlockError.ResourceError;
                    }
                    IpAddress = new IpV4Address(Bytes.ReadUInt(block.Data, 0, Endianity.Big));
                    SubnetMask = new IpV4Address(Bytes.ReadUInt(block.Data, 4, Endianity.Big));
                    Gateway = new IpV4Address(Bytes.ReadUInt(block.Data, 8, Endianity.Big));
                    return DcpBlockError.BlockNoError;
                case 0x0202:
                    NameOfStation = Encoding.ASCII.GetString(block.Data);
                    return DcpBlockError.BlockNoError;
                case 0x033D:
                    // DHCP takes over the address; there is no DHCP server on the stand-in network.
                    IpAddress = SubnetMask = Gateway = IpV4Address.Zero;
                    return DcpBlockError.BlockNoError;
                case 0x0503:
                    // Only counted here, whereas a PROFINET device flashes its LED on this
                    // request.
                    SignalCount++;
                    return DcpBlockError.BlockNoError;
                case 0x0501:
                case 0x0502:
                    return DcpBlockError.BlockNoError;
                case 0x0505:
                case 0x0506:
                    ResetToFactory();
                    return DcpBlockError.BlockNoError;
                default:
                    return block.Option == DcpOption.Ip || block.Option == DcpOption.DeviceProperties || block.Option == DcpOption.Control
                        ? DcpBlockError.SuboptionNotSupported : DcpBlockError.OptionNotSupported;
            }
        }

        private void ResetToFactory()
        {
            NameOfStation = string.Empty;
            IpAddress = SubnetMask = Gateway = IpV4Address.Zero;
            Function = Location = Date = Descriptor = string.Empty;
            writtenRecords.Clear();
        }

        private void AnswerArp(EthernetDatagram ethernet, List<Packet> answers)
        {
            var arp = ethernet.Arp;
            if (arp != null && arp.Operation == ArpOperation.Request && IpAddress.ToValue() != 0 && arp.TargetProtocolIpV4Address == IpAddress)
            {
                var reply = new ArpLayer
                {
                    Operation = ArpOperation.Reply,
                    SenderHardwareMacAddress = MacAddress,
                    SenderProtocolIpV4Address = IpAddress,
                    TargetHardwareMacAddress = arp.SenderHardwareMacAddress,
                    TargetProtocolIpV4Address = arp.SenderProtocolIpV4Address
                };
                answers.Add(new PacketBuilder(Ethernet(ethernet.Source), reply).Build(DateTime.Now));
            }
        }

        /// <summary>
        /// LLDP from this computer reaches the port linked to it, which learns the computer's ids
        /// and announces itself in return.
        /// </summary>
        private void AnswerLldp(EthernetDatagram ethernet, List<Packet> answers)
        {
            var lldp = ethernet.Lldp;
            var port = Ports.FirstOrDefault(p => p.IsPcLink);
            if (lldp == null || port == null || ethernet.Destination != LldpMulticast)
            {
                return;
            }
            port.PcChassisId = lldp.ChassisIdSubtype?.ChassisId;
            port.PcPortId = lldp.PortIdSubtype?.PortId;
            var layer = new LldpLayer
            {
                ChassisIdSubtype = string.IsNullOrEmpty(NameOfStation) ? LldpChassisIdSubtype.MacAddress : LldpChassisIdSubtype.Local,
                ChassisId = ChassisId,
                PortId = port.LldpPortId,
                ManagementAddress = IpAddress.ToValue() != 0 ? IpAddress : (IpV4Address?)null
            };
            answers.Add(new PacketBuilder(Ethernet(LldpMulticast, port.MacAddress), layer).Build(DateTime.Now));
        }

        private void AnswerIp(EthernetDatagram ethernet, List<Packet> answers)
        {
            var ip = ethernet.IpV4;
            if (ip == null || IpAddress.ToValue() == 0 || ip.Destination != IpAddress)
            {
                return;
            }
            var icmp = ip.Icmp;
            if (icmp != null && icmp.MessageType == IcmpMessageType.Echo)
            {
                var reply = new IcmpEchoReplyLayer { Identifier = icmp.Identifier, SequenceNumber = icmp.SequenceNumber };
                answers.Add(new PacketBuilder(Ethernet(ethernet.Source), new IpV4Layer { Source = IpAddress, Destination = ip.Source }, reply,
                    new PayloadLayer { Data = new Datagram(icmp.Payload) }).Build(DateTime.Now));
                return;
            }
            var udp = ip.Udp;
            if (udp == null)
            {
                return;
            }
            if (udp.DestinationPort == 161)
            {
                var response = StandInNetwork.SnmpResponder?.Invoke(this, udp.PayloadBuffer);
                if (response != null)
                {
                    answers.Add(Udp(ethernet, ip, udp, new PayloadLayer { Data = new Datagram(response) }));
                }
                return;
            }
            var rpc = udp.Rpc;
            if (rpc != null && rpc.PacketType == Packets.Rpc.RpcPacketType.Request)
            {
                answers.AddRange(AnswerRpc(rpc).Select(layers => Udp(ethernet, ip, udp, layers)));
            }
        }

        private Packet Udp(EthernetDatagram ethernet, IpV4Datagram ip, UdpDatagram udp, params Layer[] payload) =>
            new PacketBuilder(new ILayer[]
            {
                Ethernet(ethernet.Source),
                new IpV4Layer { Source = IpAddress, Destination = ip.Source },
                new UdpLayer { SourcePort = udp.DestinationPort, DestinationPort = udp.SourcePort }
            }.Concat(payload)).Build(DateTime.Now);
    }
}
