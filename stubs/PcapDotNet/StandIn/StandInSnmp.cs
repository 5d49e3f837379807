// Stand-in for the network and its PROFINET devices (the PcapDotNet replacement's live device), written for this project.
using System.Collections.Generic;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Agent;
using PcapDotNet.Packets.Ethernet;
using PcapDotNet.Packets.IpV4;

namespace PcapDotNet.StandIn
{
    /// <summary>
    /// The SNMP agent of a simulated device (community "public"): system description, the
    /// interface and IP address tables, and the LLDP-MIB local and remote port tables with the
    /// PROFINET extension (local and remote name of station), built from the device's entry in
    /// the network file.
    /// </summary>
    internal static class StandInSnmp
    {
        private const string Lldp = "1.0.8802.1.1.2.1.";

        public static byte[] Respond(StandInDevice device, byte[] request)
        {
            return SnmpAgentStandIn.Respond(request, Values(device), "public");
        }

        private static IDictionary<ObjectIdentifier, ISnmpData> Values(StandInDevice device)
        {
            var values = new Dictionary<ObjectIdentifier, ISnmpData>();
            void Add(string oid, ISnmpData data) => values[new ObjectIdentifier(oid)] = data;

            Add("1.3.6.1.2.1.1.1.0", new OctetString((device.VendorName + ", " + device.OrderNumber + ", " + device.SoftwareRevision).Trim(',', ' ')));
            Add("1.3.6.1.2.1.4.1.0", new Integer32(2));
            Add("1.3.6.1.2.1.2.2.1.2.1", new OctetString("interface"));
            Add("1.3.6.1.2.1.2.2.1.6.1", new OctetString(Mac(device.MacAddress)));
            Add("1.3.6.1.2.1.2.2.1.8.1", new Integer32(1));
            var ip = device.IpAddress.ToString();
            Add("1.3.6.1.2.1.4.20.1.2." + ip, new Integer32(1));
            Add("1.3.6.1.2.1.4.20.1.3." + ip, new IP(Address(device.SubnetMask)));

            for (int i = 0; i < device.Ports.Count; i++)
            {
                var port = device.Ports[i];
                var number = (i + 1).ToString();
                var ifIndex = (i + 2).ToString();
                Add("1.3.6.1.2.1.2.2.1.2." + ifIndex, new OctetString(port.Id));
                Add("1.3.6.1.2.1.2.2.1.6." + ifIndex, new OctetString(Mac(port.MacAddress)));
                Add("1.3.6.1.2.1.2.2.1.8." + ifIndex, new Integer32(port.IsLinkUp ? 1 : 2));
                Add(Lldp + "3.7.1.3." + number, new OctetString(port.LldpPortId));
                Add(Lldp + "3.7.1.4." + number, new OctetString(port.Id));
                Add(Lldp + "5.3791.1.2.1.1.1." + number, new Integer32(port.IsLinkUp ? 10 : 0));
                Add(Lldp + "5.3791.1.2.1.1.6." + number, new OctetString(device.NameOfStation ?? string.Empty));
                Add(Lldp + "5.4623.1.2.1.1.4." + number, new Integer32(port.IsLinkUp ? 16 : 0));
                if (port.IsLinkUp && !string.IsNullOrEmpty(port.RemoteChassisId))
                {
                    var remote = "0." + number + ".1";
                    // A neighbour without a name of station is known by its MAC address (subtype 4).
                    bool byMac = port.Peer != null && string.IsNullOrEmpty(port.Peer.NameOfStation);
                    Add(Lldp + "4.1.1.4." + remote, new Integer32(byMac ? 4 : 7));
                    Add(Lldp + "4.1.1.5." + remote, byMac ? new OctetString(Mac(port.Peer.MacAddress)) : new OctetString(port.RemoteChassisId));
                    Add(Lldp + "4.1.1.7." + remote, new OctetString(port.RemotePortId));
                    if (!byMac)
                    {
                        Add(Lldp + "5.3791.1.3.1.1.6." + remote, new OctetString(port.RemoteChassisId));
                    }
                }
            }
            return values;
        }

        private static byte[] Mac(MacAddress mac)
        {
            var bytes = new byte[6];
            mac.Write(bytes, 0);
            return bytes;
        }

        private static byte[] Address(IpV4Address address)
        {
            var value = address.ToValue();
            return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }
    }
}
