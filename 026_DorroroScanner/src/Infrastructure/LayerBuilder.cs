using System.Collections.Generic;
using System.Linq;
using System.Text;
using PcapDotNet.Packets;
using PcapDotNet.Packets.Arp;
using PcapDotNet.Packets.Epm;
using PcapDotNet.Packets.Ethernet;
using PcapDotNet.Packets.IpV4;
using PcapDotNet.Packets.Lldp;
using PcapDotNet.Packets.Pn;
using PcapDotNet.Packets.PnDcp;
using PcapDotNet.Packets.PnioCm;
using PcapDotNet.Packets.Rpc;
using PcapDotNet.Packets.Transport;
using Velteza.Scanner.Domain;

namespace Dorroro.Scanner.Infrastructure
{
    /// <summary>
    /// Builds the protocol layers of the frames the scanner sends; addresses are given as text.
    /// </summary>
    public static class LayerBuilder
    {
        /// <summary>
        /// Shared by all RPC layers in the process. It is incremented with Interlocked so
        /// concurrent builders never get the same number.
        /// </summary>
        private static int rpcSequenceNumber;

        public static EthernetLayer BuildEthernetLayer(string sourceMac, string destinationMac)
        {
            // EtherType None lets the packet builder take it from the next layer. A caller whose
            // next layer gives none must set it, as WakeOnLan does.
            return new EthernetLayer
            {
                Source = new MacAddress(sourceMac),
                Destination = new MacAddress(destinationMac),
                EtherType = EthernetType.None
            };
        }

        public static ArpLayer BuildArpLayer(ArpOperation operation, string senderMac, string senderIp, string targetMac, string targetIp)
        {
            return new ArpLayer
            {
                Operation = operation,
                SenderHardwareMacAddress = new MacAddress(senderMac),
                SenderProtocolIpV4Address = new IpV4Address(senderIp),
                TargetHardwareMacAddress = new MacAddress(targetMac),
                TargetProtocolIpV4Address = new IpV4Address(targetIp)
            };
        }

        public static IpV4Layer BuildIpV4Layer(string sourceIp, string destinationIp)
        {
            return new IpV4Layer
            {
                Source = new IpV4Address(sourceIp),
                Destination = new IpV4Address(destinationIp)
            };
        }

        public static UdpLayer BuildUdpLayer(ushort sourcePort, ushort destinationPort)
        {
            return new UdpLayer { SourcePort = sourcePort, DestinationPort = destinationPort };
        }

        public static PayloadLayer BuildPayloadLayer(byte[] data)
        {
            return new PayloadLayer { Data = new Datagram(data) };
        }

        public static PnLayer BuildPnLayer(PnioFrameId frameId)
        {
            return new PnLayer { FrameId = frameId };
        }

        /// <summary>
        /// The RPC header with a sequence number of its own, by which the answer is matched; the
        /// fragment length written is that of the layers after it, so <paramref name="length"/>
        /// only states what the caller expects there.
        /// </summary>
        public static RpcLayer BuildRpcLayer(RpcPacketType packetType, string objectUuid, string interfaceUuid, string activityUuid, RpcOperation operation,
            uint interfaceVersion, ushort length, byte flags1, Endianity endianity)
        {
            // The first request gets 1. The int counter is cast to uint, so after int.MaxValue it
            // continues from 2147483648 upward.
            var layer = new RpcLayer { PacketType = packetType, SequenceNum = (uint)System.Threading.Interlocked.Increment(ref rpcSequenceNumber) };
            return FillRpcLayer(layer, objectUuid, interfaceUuid, activityUuid, operation, interfaceVersion, flags1, endianity);
        }

        public static RpcAckLayer BuildRpcAckLayer(RpcPacketType packetType, string objectUuid, string interfaceUuid, string activityUuid, RpcOperation operation,
            uint interfaceVersion, ushort length, byte flags1, Endianity endianity, ushort fragmentNum, uint sequenceNum, ushort serial)
        {
            // An ack carries the caller's fragment, sequence and serial numbers and leaves the
            // shared counter untouched. SerialLow is the serial's low byte: 0x0102 gives 0x02.
            var layer = new RpcAckLayer { PacketType = packetType, FragmentNum = fragmentNum, SequenceNum = sequenceNum, SerialNumber = serial, SerialLow = (byte)serial };
            return FillRpcLayer(layer, objectUuid, interfaceUuid, activityUuid, operation, interfaceVersion, flags1, endianity);
        }

        public static EpmLayer BuildEpmLayer(string objectUuid, string interfaceUuid, byte[] handle)
        {
            return new EpmLayer { ObjectUuid = objectUuid, InterfaceUuid = interfaceUuid, Handle = handle };
        }

        public static PnioReadImplicitLayer BuildReadImplicitLayer(uint api, ushort slot, ushort subslot, ushort index, int dataLength, string arUuid)
        {
            // A zero or negative length asks for ScannerSettings.DefaultRecordLength bytes.
            return new PnioReadImplicitLayer
            {
                Api = api,
                Slot = slot,
                Subslot = subslot,
                Index = index,
                RecordDataLength = (uint)(dataLength > 0 ? dataLength : ScannerSettings.DefaultRecordLength),
                TargetArUuid = arUuid
            };
        }

        public static PnioMergedRpcPacketLayer BuildMergedReadImplicitLayer(IEnumerable<byte> data)
        {
            return new PnioMergedRpcPacketLayer { Data = data.ToArray() };
        }

        /// <summary>
        /// The PC's own LLDP frame: chassis id is its name of station, port id the scanner's port,
        /// with the IPv4 management address.
        /// </summary>
        public static LldpLayer BuildLldpLayer(string nameOfStation, string macAddress, string ipAddress)
        {
            // Without a name of station, the chassis id is the MAC with the MAC subtype. The
            // management address is added only when an IP is given.
            var layer = new LldpLayer
            {
                ChassisIdSubtype = string.IsNullOrEmpty(nameOfStation) ? LldpChassisIdSubtype.MacAddress : LldpChassisIdSubtype.Local,
                ChassisId = string.IsNullOrEmpty(nameOfStation) ? macAddress : nameOfStation,
                PortIdSubtype = LldpPortIdSubtype.Local,
                PortId = ScannerSettings.LldpPortId,
                TimeToLive = ScannerSettings.LldpTimeToLive
            };
            if (!string.IsNullOrEmpty(ipAddress))
            {
                layer.ManagementAddress = new IpV4Address(ipAddress);
            }
            return layer;
        }

        public static PnDcpLayer BuildDcpIdentifyAllLayer()
        {
            var layer = new PnDcpLayer { ServiceId = DcpServiceId.Identify, ServiceType = DcpServiceType.Request, ResponseDelay = 1 };
            layer.Blocks.Add(new PnDcpLayerBlock(DcpOption.All, 0xFF, null, null));
            return layer;
        }

        public static PnDcpLayer BuildDcpSignalLayer()
        {
            // Signal value 0x0100: flash once.
            return BuildDcpSetLayer(DcpOption.Control, 3, 0, new byte[] { 0x01, 0x00 });
        }

        public static PnDcpLayer BuildDcpResetFactorySettingsLayer(ushort parameters, DcpControlSuboption suboption)
        {
            return BuildDcpSetLayer(DcpOption.Control, (byte)suboption, parameters, new byte[0]);
        }

        public static PnDcpLayer BuildDcpNameOfStationLayer(DcpParameters parameters, DcpDevicePropsSuboption suboption)
        {
            // The name is sent as ASCII; a null name gives an empty data block.
            return BuildDcpSetLayer(DcpOption.DeviceProperties, (byte)suboption, Qualifier(parameters), Encoding.ASCII.GetBytes(parameters.Name ?? string.Empty));
        }

        public static PnDcpLayer BuildDcpIpParametersLayer(DcpParameters parameters, DcpIpSuboption suboption)
        {
            // The data is 12 bytes: address, mask and gateway, four bytes each. Empty ones are
            // sent as ScannerSettings.EmptyIpAddress.
            var data = new List<byte>();
            data.AddRange(AddressBytes(parameters.Ip));
            data.AddRange(AddressBytes(parameters.SubnetMask));
            data.AddRange(AddressBytes(parameters.Gateway));
            return BuildDcpSetLayer(DcpOption.Ip, (byte)suboption, Qualifier(parameters), data.ToArray());
        }

        /// <summary>
        /// DHCP option 61: the identification type, then the client id when one is used.
        /// </summary>
        public static PnDcpLayer BuildDcpDhcpClientIdLayer(DcpParameters parameters, DcpDhcpSuboption suboption)
        {
            // One byte of identification type comes first; a null client id leaves the data at
            // that single byte.
            var data = new List<byte> { (byte)parameters.DhcpIdentificationOption };
            data.AddRange(Encoding.ASCII.GetBytes(parameters.ClientId ?? string.Empty));
            return BuildDcpSetLayer(DcpOption.Dhcp, (byte)suboption, Qualifier(parameters), data.ToArray());
        }

        private static PnDcpLayer BuildDcpSetLayer(DcpOption option, byte suboption, ushort qualifier, byte[] data)
        {
            var layer = new PnDcpLayer { ServiceId = DcpServiceId.Set, ServiceType = DcpServiceType.Request };
            layer.Blocks.Add(new PnDcpLayerBlock(option, suboption, qualifier, data));
            return layer;
        }

        private static ushort Qualifier(DcpParameters parameters)
        {
            return (ushort)(parameters.Permanent ? 1 : 0);
        }

        private static byte[] AddressBytes(string address)
        {
            var value = new IpV4Address(string.IsNullOrEmpty(address) ? ScannerSettings.EmptyIpAddress : address).ToValue();
            return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }

        /// <summary>
        /// Generic so an RpcAckLayer comes back as its own type.
        /// </summary>
        private static T FillRpcLayer<T>(T layer, string objectUuid, string interfaceUuid, string activityUuid, RpcOperation operation, uint interfaceVersion, byte flags1, Endianity endianity)
            where T : RpcLayer
        {
            layer.ObjectUuid = objectUuid;
            layer.InterfaceUuid = interfaceUuid;
            layer.ActivityUuid = activityUuid;
            layer.OpNum = operation;
            layer.InterfaceVersion = interfaceVersion;
            layer.Flags1 = flags1;
            layer.Endianity = endianity;
            return layer;
        }
    }
}
