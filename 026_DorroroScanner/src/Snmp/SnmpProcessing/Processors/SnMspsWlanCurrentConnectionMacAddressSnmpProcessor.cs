/*
 * Links an access point with a wireless client when the access point reports a connected client
 * MAC under 1.3.6.1.4.1.4329.20.1.1.1.1.27.1.4.3.1.1.4. The MAC is resolved to a known device
 * through IfMacAddresses. A wireless port is then found or created on each side in the Wi-Fi
 * table's per-device port lists, and each port gets a remote point that names the other side.
 * Responses with another value type, with the all-zero MAC, or with a MAC that matches no known
 * device change nothing.
 */
using Lextm.SharpSnmpLib;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Snmp.SnmpProcessing.Domain;
using Dorroro.Scanner.Utilities.Extensions;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;
using System;
using System.Linq;


//snMspsWlanCurrentConnectionMacAddress
namespace Dorroro.Scanner.Snmp.SnmpProcessing.Processors
{
    public class SnMspsWlanCurrentConnectionMacAddressSnmpProcessor : SnmpMessageProcessor
    {
        public SnMspsWlanCurrentConnectionMacAddressSnmpProcessor(ISnmpScanData snmpScanData)
        : base(snmpScanData)
        {
        }

        public override bool IsValid(ISnmpResponse message)
        {
            return message.Oid.ValidateSnmpOid("1.3.6.1.4.1.4329.20.1.1.1.1.27.1.4.3.1.1.4");
        }

        public override void ProcessMessage(IScannerDevice device, ISnmpResponse message)
        {
            var v = message.Variable;

            if (v.Data.TypeCode == SnmpType.OctetString)
            {
                string remoteMac = v.GetMacAddressFromData();
                var factory = SnmpScanData.DataManager.DomainFactory;
                if (remoteMac != "00:00:00:00:00:00")
                {
                    if (SnmpScanData.IfMacAddresses.TryGetValue(remoteMac, out IScannerDevice remoteDevice))
                    {
                        //add port to device
                        var ssidList = SnmpScanData.WiFiTable.GetSsidListByDevice(device);
                        // The device's first recorded SSID names both ports, so a first entry
                        // "PlantNet" gives a station name like "AP (PlantNet)". With no SSIDs, or
                        // an empty first entry, "WiFi" is used instead.
                        var ssid = string.IsNullOrEmpty(ssidList.FirstOrDefault()) ? "WiFi" : ssidList.FirstOrDefault();

                        //add port in accesspoint
                        var accessPointPortList = SnmpScanData.WiFiTable.GetPortListByDevice(device);

                        // The access point's port is looked up by the client MAC, so a client seen
                        // again reuses its port and no second port is added.
                        var accessPointWifiport = SnmpScanData.WiFiTable.GetPortByRemoteMac(accessPointPortList, remoteMac);

                        if (accessPointWifiport == null)
                        {
                            accessPointWifiport = factory.CreatePort();
                            accessPointWifiport.IsWireless = true;
                            accessPointWifiport.Ssid = ssid;
                            // PortGlobalIndex counts all of the device's ports, while PortID
                            // numbers only its wireless ports: with two wireless ports already
                            // listed, the new port becomes port-003.
                            accessPointWifiport.PortGlobalIndex = device.ScannerPorts.Count();
                            accessPointWifiport.PortID = $"port-{(accessPointPortList.Count() + 1).ToString("D3")}";
                            accessPointWifiport.NameOfStation = $"{device.NameOfStation} ({ssid})";
                            accessPointWifiport.ScannerPortState = ScannerPortState.Tested;
                        }

                        //add port in client
                        var clientPortList = SnmpScanData.WiFiTable.GetPortListByDevice(remoteDevice);
                        // The client side is looked up with GetPortByMac rather than
                        // GetPortByRemoteMac; a port created here carries the client's own MAC as
                        // ChassisId.
                        var port = SnmpScanData.WiFiTable.GetPortByMac(clientPortList, remoteMac);
                        if (port == null)
                        {

                            port = factory.CreatePort();
                            port.IsWireless = true;
                            port.PortGlobalIndex = remoteDevice.ScannerPorts.Count();
                            port.Ssid = ssid;
                            port.PortID=$"port-{(clientPortList.Count() + 1).ToString("D3")}"; 
                            port.ChassisId = remoteMac;
                            port.NameOfStation = $"{remoteDevice.NameOfStation} ({ssid})";
                            port.ScannerPortState = ScannerPortState.Tested;
                        }

                        // A new remote point is created and added on each response, including for
                        // a port reused from an earlier response.
                        IScannerRemotePoint accessPointRemotePoint = factory.CreateRemotePoint();
                        accessPointRemotePoint.RemoteNameOfStation = $"{remoteDevice.NameOfStation} ({ssid})"; ;
                        accessPointRemotePoint.RemChassisIdSubtype = 0x07;
                        accessPointRemotePoint.RemoteMAC = remoteMac;

                        accessPointWifiport.AddRemotePoint(accessPointRemotePoint);
                        accessPointWifiport.UpdateRemoteData();

                        IScannerRemotePoint remotepoint = factory.CreateRemotePoint();
                        remotepoint.RemoteNameOfStation = $"{device.NameOfStation} ({ssid})";
                        remotepoint.RemChassisIdSubtype = 0x07;
                        // The client's remote point carries the access point's ChassisId,
                        // mirroring the client MAC stored on the access point side.
                        remotepoint.RemoteMAC = device.ChassisId;

                        port.AddRemotePoint(remotepoint);
                        port.UpdateRemoteData();

                        // Ports are added to the lists only when they are not already there.
                        if (!accessPointPortList.Contains(accessPointWifiport))
                            accessPointPortList.Add(accessPointWifiport);
                        if (!clientPortList.Contains(port))
                            clientPortList.Add(port);
                    }
                }
            }
        }
    }
}
