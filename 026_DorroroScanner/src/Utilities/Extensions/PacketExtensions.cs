using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Lextm.SharpSnmpLib.Security;
using Dorroro.Scanner.Infrastructure;
using PcapDotNet.Packets;
using PcapDotNet.Packets.Arp;
using PcapDotNet.Packets.Ethernet;
using PcapDotNet.Packets.Icmp;
using PcapDotNet.Packets.IpV4;
using PcapDotNet.Packets.Lldp;
using PcapDotNet.Packets.Pn;
using PcapDotNet.Packets.PnioCm;
using PcapDotNet.Packets.Rpc;
using PcapDotNet.Packets.Transport;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorroro.Scanner.Utilities.Extensions
{
	/// <summary>
	/// Pakage extensions.
	/// </summary>
	public static class PacketExtensions
	{
		/// <summary>
		/// Gets the source mac address.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <returns></returns>
		public static string SourceMacAddress(this Packet packet) => packet?.Ethernet?.Source.ToString();

		/// <summary>
		/// Gets the destination mac address.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <returns></returns>
		public static string DestinationMacAddress(this Packet packet) => packet?.Ethernet?.Destination.ToString();

		/// <summary>
		/// Gets the source ip address.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <returns></returns>
		public static string SourceIpAddress(this Packet packet) => packet?.Ethernet?.IpV4?.Source.ToString();

		/// <summary>
		/// Gets the destination ip address.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <returns></returns>
		public static string DestinationIpAddress(this Packet packet) => packet?.Ethernet?.IpV4?.Destination.ToString();

		/// <summary>
		/// Validates, that the mac addresses are equals.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <param name="macAddress">The mac address to check.</param>
		/// <returns></returns>
		public static bool SourceMacAddressEquals(this Packet packet, string macAddress) => packet?.SourceMacAddress()?.Equals(macAddress, StringComparison.InvariantCultureIgnoreCase) ?? default(bool);

		/// <summary>
		/// Gets the ethernet type.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <returns></returns>
		public static EthernetType EtherType(this Packet packet) => (packet?.Ethernet?.EtherType == EthernetType.QTag ? packet?.Ethernet?.VLanTaggedFrame?.EtherType : packet?.Ethernet?.EtherType)
					 ?? EthernetType.IpV4;

		/// <summary>
		/// Validates, that the ethernet type is the specified one.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <param name="etherType">The ethernet type to check.</param>
		/// <returns></returns>
		public static bool EtherTypeEquals(this Packet packet, EthernetType etherType) => packet.EtherType() == etherType;

		/// <summary>
		/// Gets the profinet datagram.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <returns></returns>
		public static PnDatagram PnDatagram(this Packet packet) => packet?.Ethernet?.EtherType == EthernetType.QTag ? packet?.Ethernet?.VLanTaggedFrame?.Pn : packet?.Ethernet?.Pn;

		/// <summary>
		/// Gets the frame id.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <returns></returns>
		public static PnioFrameId PnFrameId(this Packet packet)
		{
			// Without a Profinet datagram this stays the default frame id, so
			// FrameIdEquals(default) is also true for packets that are not Profinet.
			var frameId = default(PnioFrameId);
			var profinetDatagram = packet.PnDatagram();
			if (profinetDatagram != null) frameId = profinetDatagram.FrameId;
			return frameId;
		}

		/// <summary>
		/// Validates, that the frame id is the specified one.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <param name="frameId">The frame id to check.</param>
		/// <returns></returns>
		public static bool FrameIdEquals(this Packet packet, PnioFrameId frameId) => packet.PnFrameId().Equals(frameId);

		/// <summary>
		/// Gets the ip protocol.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <returns></returns>
		public static IpV4Protocol IpProtocol(this Packet packet)
		{
			// Reserved is the fallback for packets with no IPv4 datagram, so
			// IpProtocolEquals(Reserved) matches every packet that is not IPv4.
			var ipProtocol = IpV4Protocol.Reserved;
			var ipDatagram = packet.IpV4Datagram();
			if (ipDatagram != null) ipProtocol = ipDatagram.Protocol;
			return ipProtocol;
		}


		/// <summary>
		/// Validates, that the ip protocol is the specified one.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <param name="ipProtocol">The ip protocol to check.</param>
		/// <returns></returns>
		public static bool IpProtocolEquals(this Packet packet, IpV4Protocol ipProtocol) => packet.IpProtocol().Equals(ipProtocol);

		/// <summary>
		/// Gets the address resolution protocol datagram.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <returns></returns>
		public static ArpDatagram ArpDatagram(this Packet packet) => packet?.Ethernet?.EtherType == EthernetType.QTag ? packet?.Ethernet?.VLanTaggedFrame?.Arp : packet?.Ethernet?.Arp;

		/// <summary>
		/// Gets the sender ip address string.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <returns></returns>
		public static string ArpSenderIpAddress(this Packet packet) => packet.ArpDatagram()?.SenderProtocolIpV4Address.ToString() ?? string.Empty;

		/// <summary>
		/// Gets the target ip address string.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <returns></returns>
		public static string ArpTargetIpAddress(this Packet packet) => packet.ArpDatagram()?.TargetProtocolIpV4Address.ToString() ?? string.Empty;

		/// <summary>
		/// Gets the lldp datagram.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <returns></returns>
		public static LldpDatagram LldpDatagram(this Packet packet) => packet?.Ethernet?.EtherType == EthernetType.QTag ? packet?.Ethernet?.VLanTaggedFrame?.Lldp : packet?.Ethernet?.Lldp;

		/// <summary>
		/// Gets the ip version 4 datagram.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <returns></returns>
		public static IpV4Datagram IpV4Datagram(this Packet packet) => packet?.Ethernet?.EtherType == EthernetType.QTag ? packet?.Ethernet?.VLanTaggedFrame?.IpV4 : packet?.Ethernet?.IpV4;

		/// <summary>
		/// Gets the icmp datagram.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <returns></returns>
		public static IcmpDatagram IcmpDatagram(this Packet packet) => packet?.IpV4Datagram()?.Icmp;

		/// <summary>
		/// Gets the udp datagram.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <returns></returns>
		public static UdpDatagram UdpDatagram(this Packet packet) => packet?.IpV4Datagram()?.Udp;

		/// <summary>
		/// Gets the remote procedure call datagram.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <returns></returns>
		public static RpcDatagram RpcDatagram(this Packet packet) => packet?.UdpDatagram()?.Rpc;

		/// <summary>
		/// Gets the profinet connection management implicit read response datagram.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <returns></returns>
		public static PnioImplicitReadResponse PnioCmImplicitRead(this Packet packet) => packet?.RpcDatagram()?.PnioCmImplicitRead;

		/// <summary>
		/// Gets the profinet connection management filter data record.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <returns></returns>
		public static Im0FilterDataRecord Im0FilterDataRecord(this Packet packet) => packet?.PnioCmImplicitRead()?.Im0FilterDataRecord;

		/// <summary>
		/// Gets the profinet connection management api data record.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <returns></returns>
		public static ApiDataRecord ApiDataRecord(this Packet packet) => packet?.PnioCmImplicitRead()?.ApiDataRecord;

		/// <summary>
		/// Gets the profinet connection management I&M0 record.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <returns></returns>
		public static Im0Record Im0Record(this Packet packet) => packet?.PnioCmImplicitRead()?.Im0Record;

		/// <summary>
		/// Gets the profinet connection management I&M1 record.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <returns></returns>
		public static Im1Record Im1Record(this Packet packet) => packet?.PnioCmImplicitRead()?.Im1Record;

		/// <summary>
		/// Gets the profinet connection management I&M2 record.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <returns></returns>
		public static Im2Record Im2Record(this Packet packet) => packet?.PnioCmImplicitRead()?.Im2Record;

		/// <summary>
		/// Gets the profinet connection management I&M3 record.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <returns></returns>
		public static Im3Record Im3Record(this Packet packet) => packet?.PnioCmImplicitRead()?.Im3Record;

		/// <summary>
		/// Gets the profinet connection management PDREAL data record.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <returns></returns>
		public static PdRealDataRecord PdRealDataRecord(this Packet packet) => packet?.PnioCmImplicitRead()?.PdRealDataRecord;

		/// <summary>
		/// Gets the profinet connection management device description data record.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <returns></returns>
		public static RealIdentificationDataRecord RealIdentificationDataRecord(this Packet packet) => packet?.PnioCmImplicitRead()?.RealIdentificationDataRecord;

		/// <summary>
		/// Gets the simple network management protocol message.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <returns></returns>
		public static ISnmpMessage SnmpMessage(this Packet packet)
		{
			// Packets without a UDP payload yield null rather than being parsed.
			var buffer = packet?.UdpDatagram()?.PayloadBuffer;
			if (buffer == null) return null;

			// The registry holds a single "public" user with the default privacy pair, and the
			// message is parsed against that registry.
			var registry = new UserRegistry();
			registry.Add(new User(new OctetString("public"), DefaultPrivacyProvider.DefaultPair));
			// Only the first parsed message is used, and any further messages in the same payload
			// are ignored.
			try
			{
				var messages = MessageFactory.ParseMessages(buffer, 0, buffer.Length, registry);
				var message = messages.Count > 0 ? messages[0] : null;
				return message;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Gets the simple network management object identifier.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <returns></returns>
		public static string SnmpOid(this Packet packet) => packet.SnmpMessage()?.Scope?.Pdu?.Variables?.FirstOrDefault()?.Id.ToString() ?? string.Empty;

		/// <summary>
		/// Validates, that the packet is a profinet connection management implicit read.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <returns></returns>
		public static bool IsPnioCmImplicitRead(this Packet packet)
		{
			var udp = packet.UdpDatagram();
			// Any fragmented RPC packet counts as an implicit read, whether or not a read response
			// was decoded from that fragment.
			return udp?.Rpc?.PnioCmImplicitRead != null || udp?.Rpc?.Flags1.Fragment == true;
		}

		/// <summary>
		/// Validates, that the packet is profinet.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <returns></returns>
		public static bool IsPnio(this Packet packet)
		{
			var udp = packet.UdpDatagram();

			// && binds tighter than ||, so port 34964 only gates the response check. Ping
			// requests, requests and fragments qualify on any port.
			return udp?.Rpc != null && (udp.Rpc.PacketType == RpcPacketType.PingRequest
							   || udp.Rpc.PacketType == RpcPacketType.Request
							   || udp.Rpc.Flags1.Fragment == true
							   || udp.DestinationPort == ScannerSettings.DefaultRpcPort && CheckPnioResponse(udp));
		}


		/// <summary>
		/// Validates, that the packet is snmp.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <returns></returns>
		public static bool IsSnmp(this Packet packet)
		{
			var udp = packet.UdpDatagram();
			// Only the destination port is tested. Packets from port 161 (agent replies) and
			// traffic on port 162 do not match.
			return udp?.DestinationPort == 161;
		}

		/// <summary>
		/// Validates, that the packet is a profinet discovery.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <returns></returns>
		public static bool IsEpm(this Packet packet)
		{
			var udp = packet.UdpDatagram();

			// Only RPC packets that carry an endpoint-mapper part match.
			return udp?.Rpc != null && udp.Rpc.Epm != null;
		}

		/// <summary>
		/// Validates, that the profinet connection management implicit read is a specified response.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <param name="responseType">A response type.</param>
		/// <returns></returns>
		public static bool Validate(this Packet packet, ResponseTypes responseType)
		{
			var record = packet.PnioCmImplicitRead();

			// Precondition: the packet must carry an implicit read response, because a null result
			// here is dereferenced. The header index is cast straight to ResponseTypes.
			return record.ReadResHeader != null && responseType.Equals((ResponseTypes)record.ReadResHeader.Index);
		}

		/// <summary>
		/// Validates, that the packet is a profinet discovery response.
		/// </summary>
		/// <param name="udp">The udp datagram.</param>
		/// <returns></returns>
		private static bool CheckPnioResponse(UdpDatagram udp)
		{
			bool connect = udp.Rpc.PnioConnect != null;
			bool control = udp.Rpc.PnioControl != null;
			bool read = udp.Rpc.PnioRead != null;
			bool write = udp.Rpc.PnioWrite != null;
			bool release = udp.Rpc.PnioRelease != null;

			// True as soon as any one of the five Profinet RPC operations is present.
			return new List<bool> { connect, control, read, write, release }.Any(p => p);
		}

		#region Snmp Oids

		/// <summary>
		/// Validates, that the current object identifier valid for search.
		/// </summary>
		/// <param name="currentOid">The current object identifie.</param>
		/// <param name="patternOid">The search pattern.</param>
		/// <returns></returns>
		public static bool ValidateSnmpOid(this string currentOid, string patternOid)
		{
			// An empty pattern never matches. A null currentOid is not handled.
			if (string.IsNullOrEmpty(patternOid)) return false;
			// This is a plain text prefix and is not aligned to dots. For example, pattern
			// "1.3.6.1.2.1.1" also matches "1.3.6.1.2.1.10.5".
			return currentOid.StartsWith(patternOid);
		}

		/// <summary>
		/// Validates, that the current object identifier valid for search.
		/// </summary>
		/// <param name="currentOid">The current object identifier.</param>
		/// <param name="patternOid">The search pattern.</param>
		/// <returns></returns>
		public static bool ValidateSnmpOidTable(this string currentOid, string patternOid)
		{
			if (string.IsNullOrEmpty(patternOid)) return false;
			// The pattern must contain a '.'; otherwise LastIndexOf returns -1 and Substring
			// throws. For example, "1.3.6.1.2.1.2.2" gives the parent "1.3.6.1.2.1.2".
			var previousPatternOid = patternOid.Substring(0, patternOid.LastIndexOf("."));
			// Matches when the current id is an ancestor of the pattern, a descendant of it, or
			// anything under the pattern's parent.
			return patternOid.StartsWith(currentOid) || currentOid.StartsWith(patternOid) || currentOid.StartsWith(previousPatternOid);
		}

		#endregion
	}
}
