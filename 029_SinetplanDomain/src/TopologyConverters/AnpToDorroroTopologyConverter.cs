/*
 * Builds a Dorroro topology from an ANP project and keeps the two models linked: each converted
 * device, interface and port is stored back on its ANP object. Conversion first creates devices
 * with their interfaces and ports, then writes neighbor data onto both ports of every connection,
 * then refreshes the topology. The connection step reads the Port and PnInterface references set
 * by the device step, so the order cannot be swapped. The remaining public methods let callers
 * update, relink, unlink or rename single elements later through those same stored references.
 */
using System;
using System.Linq;
using Dorroro.Domain;
using Sinetplan.Domain.Network;

namespace Sinetplan.Domain.TopologyConverters
{
    public static class AnpToDorroroTopologyConverter
    {
        public static Dorroro.Domain.Topology ConvertToDorroroTopology(IAnpProject project)
        {
            var topology = new Dorroro.Domain.Topology
            {
                IsStep7 = true
            };

            // Must come before AddConnections: without the Port references set here, every link is
            // skipped.
            AddDevices(project, topology);
            AddConnections(project, topology);
            topology.Refresh();

            return topology;
        }

        /// <summary>
        /// Grouped devices are added with the Device they already carry and get no new interfaces
        /// or ports; every other device is rebuilt from its ANP data.
        /// </summary>
        public static void AddDevices(IAnpProject project, Dorroro.Domain.Topology topology)
        {
            foreach (var anpDevice in project.Network.Topology.Devices)
            {
                var device = anpDevice.Device;
                if (!anpDevice.IsGrouped)
                {
                    device = CreateDevice(anpDevice);
                    // Storing the device back on the ANP device lets UpdateDevice later change it
                    // in place.
                    anpDevice.Device = device;
                    anpDevice.SwitchDescription = anpDevice.SwitchDescription;

                    foreach (var anpInterface in anpDevice.Interfaces)
                    {
                        // The smallest PortId is the numbering base; an interface without ports
                        // uses 0, and Min is only called when ports exist.
                        var minInterfacePortIndex = anpInterface.Ports.Any() ? anpInterface.Ports.Min(p => p.PortId) : 0;

                        // The interface MAC is the ANP interface Id as a string, and Identifier
                        // copies that same value.
                        var pnInterface = new PnInterface
                        {
                            NameOfStation = anpInterface.Name,
                            IpAddress = anpInterface.IpAddress,
                            MAC = anpInterface.Id.ToString()
                        };
                        pnInterface.Identifier = pnInterface.MAC;
                        anpInterface.PnInterface = pnInterface;

                        foreach (var port in anpInterface.Ports)
                        {
                            // Renumbers ports from 1 within the interface: PortIds 5, 6 and 7
                            // become indexes 1, 2 and 3.
                            var portIdIndex = port.PortId - minInterfacePortIndex + 1;
                            var pnPort = CreatePort(port, portIdIndex, anpInterface.Name, pnInterface.MAC);
                            pnInterface.AddPort(pnPort);
                        }

                        device.AddInterface(pnInterface);
                    }
                }

                // Each ANP device is added to the topology, grouped or not.
                topology.AddDevice(device);
            }
        }

        /// <summary>
        /// CreateDevice does not store the result on anpDevice; AddDevices does that.
        /// </summary>
        public static IDevice CreateDevice(IAnpDevice anpDevice)
        {
            var device = new Device(true);
            UpdateDeviceData(anpDevice, device);
            return device;
        }

        /// <summary>
        /// Copies the ANP data again onto the Device already stored on anpDevice, so that Device
        /// must exist.
        /// </summary>
        public static void UpdateDevice(IAnpDevice anpDevice)
        {
            UpdateDeviceData(anpDevice, anpDevice.Device);
        }

        /// <summary>
        /// IP address, mask and gateway come from the main interface only; the chassis id is the
        /// ANP device Id as text.
        /// </summary>
        private static void UpdateDeviceData(IAnpDevice anpDevice, IDevice device)
        {
            device.DeviceName = anpDevice.Name;
            device.IpAddress = anpDevice.MainInterface.IpAddress;
            device.NetworkMask = anpDevice.MainInterface.SubnetMask;
            device.GatewayIP = anpDevice.MainInterface.DefaultGateway;
            device.IMRecord.OrderID = anpDevice.OrderNumber;
            device.ManufacturerID = anpDevice.VendorId;
            device.DeviceID = anpDevice.DeviceId;
            device.ManufacturerName = anpDevice.VendorName;
            device.DeviceImage = anpDevice.Image;
            device.DeviceType = anpDevice.Type;
            device.IMRecord.SoftwareRevision = anpDevice.SoftwareVersion;
            device.IMRecord.HardwareRevision = anpDevice.HardwareVersion;
            device.IMRecord.OrderID = anpDevice.OrderNumber;
            device.IMRecord.SerialNumber = anpDevice.SerialNumber;
            device.X = anpDevice.GraphInfo.X;
            device.Y = anpDevice.GraphInfo.Y;
            device.ChassisId = anpDevice.Id.ToString();
        }

        /// <summary>
        /// Stores the new port on anpPort.Port, which AddNeighbor, UpdatePort, RemoveNeighbor and
        /// ChangeInterfaceName read later.
        /// </summary>
        public static IPort CreatePort(IAnpPort anpPort, int portIdIndex, string interfaceName, string interfaceMac)
        {
            var port = new Dorroro.Domain.Port();
            UpdatePortData(anpPort, port, portIdIndex, interfaceName, interfaceMac);

            anpPort.Port = port;
            return port;
        }

        /// <summary>
        /// Recomputes the data of the port already stored on anpPort; the index and interface
        /// values must be passed in again.
        /// </summary>
        public static void UpdatePort(IAnpPort anpPort, int portIdIndex, string interfaceName, string interfaceMac)
        {
            UpdatePortData(anpPort, anpPort.Port, portIdIndex, interfaceName, interfaceMac);
        }

        private static void UpdatePortData(IAnpPort anpPort, IPort port, int portIdIndex, string interfaceName, string interfaceMac)
        {
            port.PortDesc = anpPort.Name ?? string.Empty;
            // A PortID that is already set is kept, so an update never renames the port; an empty
            // one is built from the index, e.g. 2 gives port-002 and 1234 gives port-1234.
            port.PortID = string.IsNullOrEmpty(port.PortID) ? $"port-{portIdIndex:D3}" : port.PortID;
            // PortGlobalIndex, unlike PortID, always follows the index passed in.
            port.PortGlobalIndex = portIdIndex;
            port.NameOfStation = interfaceName;
            port.MAC = interfaceMac;
            port.MauType = ResolveMauType(anpPort.Type);
        }

        /// <summary>
        /// RJ45 maps to 100BASE-TX full duplex, POF and FO to 100BASE-FX full duplex. Every other
        /// type maps to unknown.
        /// </summary>
        private static MauTypeState ResolveMauType(PortType portType)
        {
            var mauType = MauTypeState.Unknown;

            switch (portType)
            {
                case PortType.RJ45:
                    mauType = MauTypeState.Mau100BaseTXFD;
                    break;
                case PortType.POF:
                case PortType.FO:
                    mauType = MauTypeState.Mau100BaseFXFD;
                    break;
                case PortType.UserSpecified:
                    mauType = MauTypeState.Unknown;
                    break;
                case PortType.Unknown:
                    break;
                default:
                    mauType = MauTypeState.Unknown;
                    break;
            }

            return mauType;
        }

        public static void AddConnections(IAnpProject project, Dorroro.Domain.Topology topology)
        {
            foreach (var connection in project.Network.Topology.Connections)
            {
                AddNeighbor(connection);
            }
        }

        public static void AddNeighbor(IAnpConnection anpConnection)
        {
            // A connection missing either ANP port is skipped without changes.
            if (anpConnection.SourcePort == null || anpConnection.DestinationPort == null)
            {
                return;
            }

            var sourcePnPort = anpConnection.SourcePort.Port;
            var destinationPnPort = anpConnection.DestinationPort.Port;

            // Finds the interface that owns each port; if none does, the result is null and the
            // private overload returns without changes.
            var sourceAnpInterface = anpConnection.SourceDevice.Interfaces.FirstOrDefault(p => p.Ports.Contains(anpConnection.SourcePort));
            var destinationAnpInterface = anpConnection.DestinationDevice.Interfaces.FirstOrDefault(p => p.Ports.Contains(anpConnection.DestinationPort));

            // Called twice with the arguments swapped, so each port records the other as its
            // neighbor.
            AddNeighbor(sourceAnpInterface, destinationAnpInterface, sourcePnPort, destinationPnPort);
            AddNeighbor(destinationAnpInterface, sourceAnpInterface, destinationPnPort, sourcePnPort);
        }

        private static void AddNeighbor(IAnpInterface sourceInterface, IAnpInterface destinationInterface, IPort sourcePort, IPort destinationPort)
        {
            // Any missing piece skips this direction only; the reverse direction is tried on its
            // own.
            if (sourcePort == null || destinationPort == null || sourceInterface == null || destinationInterface == null)
            {
                return;
            }

            sourcePort.NameOfStation = sourceInterface.Name;
            // The remote MAC is the destination PnInterface chassis id, lowercased.
            var destinationChassisMac = destinationInterface.PnInterface.ChassisId.ToString();
            AddRemotePoint(sourcePort, destinationChassisMac.ToLowerInvariant(), destinationPort.PortID, destinationInterface.Name);
        }

        public static void AddRemotePoint(IPort sourcePort, string remoteMac, string remotePortId, string remoteInterfaceName)
        {
            // Clearing first leaves a port with exactly one remote point, so linking a port again
            // replaces its old neighbor.
            sourcePort.RemotePoints.Clear();

            var indEntry = new RemotePoint
            {
                RemoteMAC = remoteMac,
                RemoteNameOfStation = remoteInterfaceName,
                RemChassisIdSubtype = 4,
                RemotePortID = remotePortId
            };

            // The same remote data is written both to the port fields and to the remote point
            // entry, and the port is marked up.
            sourcePort.RemChassisIdSubtype = 4;
            sourcePort.RemoteNameOfStation = remoteInterfaceName;
            sourcePort.RemotePortID = remotePortId;
            sourcePort.RemoteMAC = remoteMac;
            sourcePort.OperStatus = PortState.Up;

            // After the clear, Count is 0, so the entry is stored under key 0.
            sourcePort.RemotePoints[sourcePort.RemotePoints.Count] = indEntry;
        }

        public static void RemoveNeighbor(IAnpConnection anpConnection)
        {
            RemoveNeighbor(anpConnection.SourcePort);
            RemoveNeighbor(anpConnection.DestinationPort);
        }

        public static void RemoveNeighbor(IAnpPort anpPort)
        {
            // Returns when the ANP port or its converted Port is missing.
            if (anpPort?.Port == null)
            {
                return;
            }

            // Undoes AddRemotePoint: drops the ANP link and connection id, clears the remote
            // points, marks the port down and empties the remote fields.
            anpPort.RemotePort = null;
            anpPort.ConnectionId = 0;
            anpPort.Port.RemotePoints.Clear();
            anpPort.Port.OperStatus = PortState.Down;
            anpPort.Port.RemoteNameOfStation = string.Empty;
            anpPort.Port.RemoteMAC = string.Empty;
            anpPort.Port.RemotePortID = string.Empty;
        }

        public static void ChangeInterfaceName(string newName, IAnpInterface anpInterface)
        {
            // An interface that was never converted has no PnInterface and is left alone.
            if (anpInterface.PnInterface == null)
            {
                return;
            }

            anpInterface.PnInterface.NameOfStation = newName;
            foreach (var anpPort in anpInterface.Ports)
            {
                if (anpPort.Port != null)
                {
                    anpPort.Port.NameOfStation = newName;
                }
                // The partner port's remote points and RemoteNameOfStation also take the new name,
                // so the neighbor's view of this interface stays current.
                if (anpPort.RemotePort != null)
                {
                    foreach (var remotePointKeyPair in anpPort.RemotePort.Port.RemotePoints)
                    {
                        remotePointKeyPair.Value.RemoteNameOfStation = newName;
                    }

                    anpPort.RemotePort.Port.RemoteNameOfStation = newName;
                }
            }
        }
    }
}
