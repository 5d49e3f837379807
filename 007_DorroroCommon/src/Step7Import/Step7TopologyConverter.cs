/*
 * Converts Step7 project data (devices, subnets, device, port and wiring types) into a Topology of
 * Device objects with PN interfaces, ports and connections. Convert runs a fixed pipeline on a
 * working copy of the device list. It drops interfaces without ports, then merges repeated shared
 * devices. Next it builds Device objects and fills in their subnet names and image paths. Last, it
 * links ports that carry the same connection reference id. The stages share the sorted device list
 * and the loadedDevices map, and Convert clears that map at the start of each run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Dorroro.Domain;
using Dorroro.Domain.Interfaces;
using Dorroro.Utilities;

namespace Dorroro.Common.Step7Import
{
    /// <summary>
    /// Holds the Step7 input lists for one project; the Step7Device objects passed in are modified
    /// during conversion (interfaces removed, MLFB rewritten).
    /// </summary>
    public class Step7TopologyConverter
    {
        /// <summary>
        /// Masks chosen by GetSubnetMask from the leading text of an IP address.
        /// </summary>
        private const string Default192SubnetMask = "255.255.255.0";
        private const string Default172SubnetMask = "255.255.0.0";
        private const string Default10SubnetMask = "255.0.0.0";

        /// <summary>
        /// Working list sorted by ascending interface count, so devices with fewer interfaces are
        /// turned into Device objects first; removals here do not touch the caller's list.
        /// </summary>
        private readonly IList<Step7Device> s7Devices;
        private readonly IList<Step7WiringType> wiringTypes;
        /// <summary>
        /// Flattened from every interface type of every device type, so GetMauType can look up a
        /// port type by id without walking the hierarchy.
        /// </summary>
        private readonly IList<Step7PortType> portTypes;
        private readonly IList<Step7DeviceType> deviceTypes;
        private readonly IList<Step7Subnet> subnets;
        /// <summary>
        /// Maps each Step7Device already turned into a Device, and each container device, to its
        /// Device; CreateDevices uses it to skip devices already handled and to reuse a container's
        /// Device.
        /// </summary>
        private readonly Dictionary<Step7Device, Device> loadedDevices = new Dictionary<Step7Device, Device>();
        /// <summary>
        /// Holds only the directory part of the topology path; ResolveDeviceImage combines relative
        /// image paths with it.
        /// </summary>
        private readonly string topologyfilePath;
        private readonly string projectName;
        private readonly string assemblyPath = DorroroPath.DorroroAppPath;

        public Step7TopologyConverter(string topologyPath, string projectName, IList<Step7Device> devices, IList<Step7WiringType> wiringTypes, IList<Step7DeviceType> deviceTypes, IList<Step7Subnet> subnets)
        {
            topologyfilePath = Path.GetDirectoryName(topologyPath);
            // OrderBy is stable, so devices with equal interface counts keep their input order.
            s7Devices = devices.OrderBy(p => p.Interfaces.Count).ToList();
            this.wiringTypes = wiringTypes;
            // Collects port types from every interface type of every device type.
            portTypes = deviceTypes.SelectMany(p => p.InterfaceTypes.SelectMany(s => s.PortTypes)).ToList();
            this.deviceTypes = deviceTypes;
            this.projectName = projectName;
            this.subnets = subnets;
        }

        public Topology Convert()
        {
            // Clearing the map lets Convert be called again, although devices merged away by
            // RemoveDuplicatedSharedDevices stay removed from the working list.
            loadedDevices.Clear();

            var topology = new Topology();

            topology.ProjectName = projectName;

            // Must run before CreateDevices, which only creates a device on its own path when it
            // still has at least one interface.
            RemoveEmptyInterfaces();

            // Runs after empty interfaces are gone, so merged connection references only land on
            // ports that survive.
            RemoveDuplicatedSharedDevices();

            CreateDevices(topology);

            // Subnet and image lookups need the devices already added to the topology, and
            // connections need every device and port in place.
            ResolveSubnets(topology);

            ResolveDeviceImage(topology);

            // Runs last because a remote end can only be found once every device's ports and
            // remote points exist.
            CreateConnections(topology);

            topology.IsStep7 = true;

            return topology;
        }

        private void RemoveEmptyInterfaces()
        {
            // Iterates a snapshot of the list, while each device's Interfaces collection is edited
            // in place.
            foreach (var s7Device in s7Devices.ToList())
            {
                // Materialized first so interfaces can be removed without changing the collection
                // being enumerated.
                var invalidInterfaces = s7Device.Interfaces.Where(p => !p.Ports.Any()).ToList();
                foreach (var invalidInterface in invalidInterfaces)
                {
                    s7Device.Interfaces.Remove(invalidInterface);
                }
            }
        }

        /// <summary>
        /// Among shared devices, the first one with a given Name and SubnetRefId is kept. Each
        /// later duplicate has its ports' connection references copied onto the kept device's port
        /// with the same name, without repeats, and is then removed. Ports with no same-named match
        /// lose their references. Example: two "SW1" entries on subnet 5, each with port "P1"
        /// holding refs {A} and {B}, leave one device whose "P1" holds {A, B}.
        /// </summary>
        private void RemoveDuplicatedSharedDevices()
        {
            var discoveredSharedDevices = new List<Step7Device>();
            // Snapshot so the loop can remove duplicates from s7Devices.
            foreach (var s7Device in s7Devices.ToList())
            {
                if (s7Device.IsSharedDevice)
                {
                    var sharedDevice = discoveredSharedDevices.FirstOrDefault(p => p.Name.Equals(s7Device.Name) && p.SubnetRefId.Equals(s7Device.SubnetRefId));
                    if (sharedDevice != null)
                    {
                        // copy connections to existing ports
                        foreach (var s7Interface in s7Device.Interfaces)
                        {
                            foreach (var port in s7Interface.Ports)
                            {
                                // Takes the first port with the same name from any interface of
                                // the kept device.
                                var existingPort = sharedDevice.Interfaces.SelectMany(p => p.Ports.Where(s => s.Name == port.Name).Select(s => s)).FirstOrDefault();
                                if (existingPort != null)
                                {
                                    foreach (var connectionRef in port.ConnectionRefIds)
                                    {
                                        if (!existingPort.ConnectionRefIds.Contains(connectionRef))
                                            existingPort.ConnectionRefIds.Add(connectionRef);
                                    }
                                }
                            }
                        }
                        s7Devices.Remove(s7Device);
                    }
                    else
                    {
                        discoveredSharedDevices.Add(s7Device);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one or more Device objects per Step7 device, placed at the container's
        /// coordinates scaled by 5. A device whose container is another station is grouped with its
        /// non-I-device siblings at the same StationPos into one or more Devices. Any other device
        /// with interfaces becomes a single Device. A device with no interfaces that is not grouped
        /// under a station is not added.
        /// </summary>
        private void CreateDevices(Topology topology)
        {
            foreach (var s7Device in s7Devices)
            {
                // Devices already mapped, for example as siblings in an earlier group, are
                // skipped.
                if (!loadedDevices.ContainsKey(s7Device))
                {
                    // Resolves to the station device or to the device itself (see
                    // GetContainerDevice).
                    var containerDevice = GetContainerDevice(s7Device);

                    Device device;
                    // The first time a container is seen, its Device is created and stored; later
                    // devices of that container reuse it.
                    if (!loadedDevices.TryGetValue(containerDevice, out device))
                    {
                        device = new Device();
                        loadedDevices[containerDevice] = device;
                    }
                    else if (device.StationPos != containerDevice.StationPos)
                    {
                        device = new Device();
                    }

                    if (containerDevice != null)
                    {
                        device.X = containerDevice.XPos * 5;
                        device.Y = containerDevice.YPos * 5;

                        // Only a device placed inside another station and carrying a StationRefId
                        // takes the grouping path.
                        if (s7Device != containerDevice && !string.IsNullOrEmpty(s7Device.StationRefId))
                        {
                            // Collects every non-I-device in the same station at the same slot
                            // position, including s7Device itself.
                            var deviceAssociated = s7Devices.Where(p => !p.IsIDevice && p.StationRefId == containerDevice.ID && p.StationPos == s7Device.StationPos).ToList();
                            var loadedInterfaces = new Dictionary<Step7Device, Device>();
                            // The first sibling keeps the Device chosen above, and later siblings
                            // are assigned a Device relative to it.
                            var rootDevice = deviceAssociated.FirstOrDefault();
                            foreach (var s7Interface in deviceAssociated)
                            {
                                if (rootDevice != s7Interface)
                                {
                                    // A sibling sharing an interface name with an earlier sibling
                                    // goes onto that sibling's Device; otherwise it gets a new
                                    // Device.
                                    var existingInterface = loadedInterfaces.Keys.FirstOrDefault(p => p.Interfaces.Any(s => s7Interface.Interfaces.Any(d => d.Name == s.Name)));
                                    if (existingInterface == null)
                                    {
                                        device = new Device();                                        
                                    }
                                    else
                                    {
                                        device = loadedInterfaces[existingInterface];
                                    }
                                }

                                IPnInterface pnInterface = new PnInterface();
                                CreateDevice(pnInterface, s7Interface);
                                device.AddInterface(pnInterface);
                                // Recording each sibling in loadedDevices makes the outer loop
                                // skip it when it is reached later.
                                loadedDevices[s7Interface] = device;
                                loadedInterfaces[s7Interface] = device;
                            }

                            // Station data is taken from s7Device for every entry in the group
                            // before it is added to the topology.
                            foreach (var associatedDevice in loadedInterfaces.Values)
                            {
                                associatedDevice.StationId = s7Device.ID;
                                associatedDevice.StationPos = s7Device.StationPos;
                                associatedDevice.Station = s7Device.Station;
                                UpdateDeviceData(associatedDevice);
                                topology.AddDevice(associatedDevice);
                            }
                        }
                        else if (s7Device.Interfaces.Any())
                        {
                            // Several Step7 interfaces may collapse into fewer PN interfaces (see
                            // CreateInterfaces); a single interface uses CreateDevice directly.
                            if (s7Device.Interfaces.Count > 1)
                            {
                                var interfaces = CreateInterfaces(s7Device);
                                foreach (var pnInterface in interfaces)
                                {
                                    device.AddInterface(pnInterface);
                                }
                            }
                            else
                            {
                                IPnInterface pnInterface = new PnInterface();
                                CreateDevice(pnInterface, s7Device);
                                device.AddInterface(pnInterface);
                            }

                            device.StationId = s7Device.ID;
                            device.StationPos = s7Device.StationPos;

                            UpdateDeviceData(device);
                            loadedDevices[s7Device] = device;
                            topology.AddDevice(device);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Groups a multi-interface device's Step7 interfaces into PN interfaces. A new PN
        /// interface starts at the first interface and at every interface that has its own IP, and
        /// interfaces without an IP add their ports to the current one. Port indexes run across the
        /// whole device, so only the very first port sets XId. Example: X1 (IP, 2 ports), X2 (no
        /// IP, 1 port), X3 (IP, 2 ports) give two PN interfaces with ports 1–3 and 4–5.
        /// </summary>
        private List<PnInterface> CreateInterfaces(Step7Device s7Device)
        {
            List<PnInterface> pnInterfaces = new List<PnInterface>();
            var index = 1;
            PnInterface pnInterface = null;
            foreach (var s7Interface in s7Device.Interfaces)
            {
                if (pnInterface == null || !string.IsNullOrEmpty(s7Interface.IP))
                {
                    pnInterface = CreatePnInterface(s7Device);
                    pnInterfaces.Add(pnInterface);
                    pnInterface.StationId = s7Interface.ID;
                    var hasIp = !string.IsNullOrEmpty(s7Interface.IP);
                    // An interface with its own IP is named after the interface; otherwise it
                    // falls back to the device's name and IP.
                    pnInterface.NameOfStation = hasIp ? GetValidDeviceName(s7Interface.Name) : GetValidDeviceName(s7Device.Name);
                    pnInterface.IpAddress = hasIp ? s7Interface.IP : s7Device.IP;
                    pnInterface.NetworkMask = GetSubnetMask(pnInterface.IpAddress);
                    pnInterface.SubnetRefId = hasIp ? s7Interface.SubnetRefId : s7Device.SubnetRefId;
                    pnInterface.PnControllerRefIds = (hasIp ? s7Interface.PNControllerRefIds : s7Device.PNControllerRefIds).ToList();
                    // Role is Controller only when the controller reference list contains this
                    // device's own ID.
                    pnInterface.Role = pnInterface.PnControllerRefIds.Any(p => p.ToString().Equals(s7Device.ID)) ? DeviceRole.Controller : DeviceRole.Device;
                }

                foreach (var s7Port in s7Interface.Ports)
                {
                    var port = new Port();
                    port.PortGlobalIndex = index;
                    port.PortIfIndex = index;
                    port.PortID = string.IsNullOrEmpty(s7Port.Name) ? s7Port.ID : s7Port.Name;
                    port.PortDesc = s7Interface.Name;
                    port.NameOfStation = pnInterface.NameOfStation;
                    port.MauType = GetMauType(s7Port.PortTypeRefId);
                    // Holds the first connection reference id until CreateConnections replaces it
                    // with the neighbour's chassis id.
                    port.RemoteMAC = s7Port.ConnectionRefIds.FirstOrDefault() ?? string.Empty;

                    if (index == 1)
                    {
                        pnInterface.XId = ParseInterfaceXId(s7Port.Name);
                    }

                    var remoteIndex = 0;
                    foreach (var connectionRefId in s7Port.ConnectionRefIds)
                    {
                        // RemotePoints is keyed 0, 1, 2… in the order of the port's connection
                        // references; CreateConnections matches ends by these ids.
                        port.RemotePoints[remoteIndex] = new RemotePoint
                        {
                            ConnectionId = connectionRefId
                        };
                        remoteIndex++;
                    }

                    pnInterface.AddPort(port);

                    index++;
                }
            }
            return pnInterfaces;
        }

        /// <summary>
        /// Fills only identity and I&amp;M data; address, subnet, role and ports are set by
        /// CreateInterfaces. int.Parse throws when DeviceTypeRefId is not numeric.
        /// </summary>
        private PnInterface CreatePnInterface(Step7Device s7Device)
        {
            var pnInterface = new PnInterface();
            pnInterface.DeviceID = DecodeDeviceId(s7Device.DeviceID);
            pnInterface.ManufacturerID = DecodeManufacturerId(s7Device.DeviceID);
            pnInterface.DeviceType = s7Device.Type;
            pnInterface.DeviceNo = s7Device.DeviceNo;
            pnInterface.DeviceTypeRefId = int.Parse(s7Device.DeviceTypeRefId);
            pnInterface.Station = s7Device.Station;
            // Writes the standardized order number back into the Step7 device as well.
            s7Device.MLFB = StandardizeOrderNumber(pnInterface.ManufacturerID, s7Device.MLFB);
            pnInterface.ImRecord.OrderID = s7Device.MLFB;
            pnInterface.ImRecord.SoftwareRevision = s7Device.FWVersion;
            return pnInterface;
        }

        /// <summary>
        /// Returns the device whose ID equals s7Device's StationRefId, or s7Device itself when it
        /// is an I-device or no such device exists, so the result is never null.
        /// </summary>
        private Step7Device GetContainerDevice(Step7Device s7Device)
        {
            var containerDevice = s7Devices.FirstOrDefault(p => !string.IsNullOrEmpty(p.ID) && p.ID == s7Device.StationRefId);
            if (s7Device.IsIDevice || containerDevice == null)
                containerDevice = s7Device;
            return containerDevice;
        }

        private string GetMacAddress(string id)
        {
            // convert from pattern 'xxxxxxxxxxxx' to 'xx:xx:xx:xx:xx:xx'
            var toPad = 12 - id.Length;
            var padding = new string('0', toPad);
            var formattedId = string.Format("{0}{1}", padding, id);
            var result = string.Join(":", Enumerable.Range(0, 6).Select(i => formattedId.Substring(i * 2, 2)));
            return result;
        }

        /// <summary>
        /// Fills one PN interface from a Step7 device and adds one port for every port of all its
        /// interfaces, numbered from 1 across interfaces. For unmanaged devices the order ID comes
        /// from the device type's MLFB and port IDs from port type names.
        /// </summary>
        private void CreateDevice(IPnInterfaceBase pnInterface, Step7Device s7Device)
        {
            pnInterface.StationId = s7Device.ID;
            pnInterface.NameOfStation = GetValidDeviceName(s7Device.Name);
            pnInterface.DeviceID = DecodeDeviceId(s7Device.DeviceID);
            pnInterface.ManufacturerID = DecodeManufacturerId(s7Device.DeviceID);
            pnInterface.DeviceType = s7Device.Type;
            pnInterface.IpAddress = s7Device.IP;
            pnInterface.NetworkMask = GetSubnetMask(s7Device.IP);
            pnInterface.SubnetRefId = s7Device.SubnetRefId;
            pnInterface.PnControllerRefIds = s7Device.PNControllerRefIds;
            pnInterface.DeviceNo = s7Device.DeviceNo;
            pnInterface.DeviceTypeRefId = int.Parse(s7Device.DeviceTypeRefId);
            pnInterface.StationRefId = s7Device.StationRefId;
            // Marks the interface as Controller when its own ID appears among its controller
            // references.
            pnInterface.Role = pnInterface.PnControllerRefIds.Any(p => p.ToString().Equals(s7Device.ID)) ? DeviceRole.Controller : DeviceRole.Device;
            pnInterface.Station = s7Device.Station;
            s7Device.MLFB = StandardizeOrderNumber(pnInterface.ManufacturerID, s7Device.MLFB);
            pnInterface.ImRecord.OrderID = s7Device.MLFB;
            pnInterface.ImRecord.SoftwareRevision = s7Device.FWVersion;

            if (s7Device.Unmanaged)
            {
                var deviceType = deviceTypes.FirstOrDefault(p => p.Id == s7Device.DeviceTypeRefId);
                if (deviceType != null)
                {
                    // Overrides the order ID set just above with the device type's MLFB, and
                    // leaves it unchanged when no device type matches.
                    pnInterface.ImRecord.OrderID = StandardizeOrderNumber(pnInterface.ManufacturerID, deviceType.MLFB);
                }
            }

            var index = 1;            
            foreach (var s7Interface in s7Device.Interfaces)
            {
                foreach (var s7Port in s7Interface.Ports)
                {
                    var port = new Port();
                    port.PortGlobalIndex = index;
                    port.PortIfIndex = index;
                    port.PortID = string.IsNullOrEmpty(s7Port.Name) ? s7Port.ID : s7Port.Name;
                    port.PortDesc = s7Interface.Name;
                    port.NameOfStation = pnInterface.NameOfStation;
                    port.MauType = GetMauType(s7Port.PortTypeRefId);
                    port.RemoteMAC = s7Port.ConnectionRefIds.FirstOrDefault() ?? string.Empty;
                    if (index == 1)
                    {
                        pnInterface.XId = ParseInterfaceXId(s7Port.Name);
                    }

                    var remoteIndex = 0;
                    foreach (var connectionRefId in s7Port.ConnectionRefIds)
                    {
                        port.RemotePoints[remoteIndex] = new RemotePoint { ConnectionId = connectionRefId };
                        remoteIndex++;
                    }
                    if (s7Device.Unmanaged)
                    {
                        // Searches every device type, not only the one for this device, for the
                        // port type with this id.
                        var portName = deviceTypes.SelectMany(s => s.InterfaceTypes.SelectMany(p => p.PortTypes.Where(k => k.Id == s7Port.PortTypeRefId))).FirstOrDefault();
                        if (portName != null)
                        {
                            port.PortID = portName.Name;
                        }
                    }

                    pnInterface.AddPort(port);
                    index++;
                }
            }
        }

        /// <summary>
        /// For manufacturer ID 42, inserts a space after the fourth character when the fifth is not
        /// already a space; e.g. "ABCD1234" becomes "ABCD 1234". Other IDs and strings of four
        /// characters or fewer pass through unchanged.
        /// </summary>
        private string StandardizeOrderNumber(int manufacturerId, string originalOrderNumber)
        {
            var result = originalOrderNumber;
            if (manufacturerId == 42 && !string.IsNullOrEmpty(originalOrderNumber) && originalOrderNumber.Length > 4 && originalOrderNumber[4] != ' ')
            {
                result = originalOrderNumber.Substring(0, 4) + " " + originalOrderNumber.Substring(4, originalOrderNumber.Length - 4);
            }
            return result;
        }

        /// <summary>
        /// Must run after all interfaces are added, since it copies interface data onto the Device
        /// itself.
        /// </summary>
        private void UpdateDeviceData(Device device)
        {
            // ensure roles are the same for all interfaces
            var controller = device.Interfaces.FirstOrDefault(p => p.Role == DeviceRole.Controller || p.Role == DeviceRole.Supervisor);
            if (controller != null)
            {
                foreach(var deviceInterface in device.Interfaces)
                {
                    deviceInterface.Role = controller.Role;
                }
            }

            // update device data
            var interfaceData = device.Interfaces.FirstOrDefault(p => p.PortList.Any(s => s.HasNeighbor)) ?? device.Interfaces.FirstOrDefault();
            if (interfaceData != null)
            {
                device.NameOfStation = interfaceData.NameOfStation;
                device.DeviceID = interfaceData.DeviceID;
                device.ManufacturerID = interfaceData.ManufacturerID;
                device.DeviceType = interfaceData.DeviceType;
                device.IpAddress = interfaceData.IpAddress;
                // The mask is recomputed from the copied IP, not copied from the interface.
                device.NetworkMask = GetSubnetMask(interfaceData.IpAddress);
                device.SubnetRefId = interfaceData.SubnetRefId;
                device.PnControllerRefIds = interfaceData.PnControllerRefIds.ToList();
                device.DeviceNo = interfaceData.DeviceNo;
                device.DeviceTypeRefId = interfaceData.DeviceTypeRefId;
                device.Station = interfaceData.Station;
                device.StationRefId = interfaceData.StationRefId;
                device.Role = interfaceData.Role;
                device.ImRecord.OrderID = interfaceData.ImRecord.OrderID;
                device.ImRecord.SoftwareRevision = interfaceData.ImRecord.SoftwareRevision;
            }
        }

        /// <summary>
        /// Subnets are matched by comparing their Id with the text form of SubnetRefId, for the
        /// device and separately for each interface; unmatched names are left unchanged.
        /// </summary>
        private void ResolveSubnets(Topology topology)
        {
            // set device subnet name
            foreach (var device in topology.DeviceCollection)
            {
                var device1 = device;
                var subnet = subnets.FirstOrDefault(p => p.Id == device1.SubnetRefId.ToString());
                if (subnet != null)
                {
                    device.SubnetName = subnet.Name;
                }
                foreach (var pnInterface in device.Interfaces)
                {
                    var pnInterface1 = pnInterface;
                    var pnSubnet = subnets.FirstOrDefault(p => p.Id == pnInterface1.SubnetRefId.ToString());
                    if (pnSubnet != null)
                    {
                        pnInterface.SubnetName = pnSubnet.Name;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the device's Type name from its device type and resolves an image path against the
        /// topology file's directory. When the device's own type has no image, it uses the image of
        /// the type of the device named by its StationRefId.
        /// </summary>
        private void ResolveDeviceImage(Topology topology)
        {
            // set device image path
            foreach (var device in topology.DeviceCollection)
            {
                var device1 = device;
                var deviceType = deviceTypes.FirstOrDefault(p => p.Id == device1.DeviceTypeRefId.ToString());
                if (deviceType != null)
                {
                    device.Type = deviceType.Name;
                    string devicePath = deviceType.DeviceImage;
                    if (string.IsNullOrEmpty(devicePath))
                    {
                        string stationRefId = device1.StationRefId;
                        var baseDevice = s7Devices.FirstOrDefault(p => !string.IsNullOrEmpty(p.ID) && p.ID == stationRefId);
                        if (baseDevice != null)
                        {
                            var baseDeviceType = deviceTypes.FirstOrDefault(p => p.Id == baseDevice.DeviceTypeRefId.ToString());
                            if (baseDeviceType != null)
                            {
                                devicePath = baseDeviceType.DeviceImage;
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(devicePath))
                    {
                        // Path.Combine returns devicePath unchanged when it is already rooted.
                        device.DeviceImage = Path.Combine(topologyfilePath, devicePath);
                    }
                }
            }
        }

        /// <summary>
        /// Returns Mau100BaseFXFD when the port type exists and refers to a known wiring type whose
        /// Id is not "1"; in all other cases it returns Unknown.
        /// </summary>
        private MauTypeState GetMauType(string portTypeId)
        {
            var result = MauTypeState.Unknown;
            var portType = portTypes.FirstOrDefault(p => p.Id.Equals(portTypeId));
            if (portType != null)
            {
                var wiringType = wiringTypes.FirstOrDefault(p => p.Id.Equals(portType.WiringTypeRefId));
                if (wiringType != null && !wiringType.Id.Equals("1"))
                {
                    result = MauTypeState.Mau100BaseFXFD;
                }
            }
            return result;
        }

        /// <summary>
        /// Cuts the name at the first '(' and keeps any whitespace before it; e.g. "PLC_1 (CPU)"
        /// becomes "PLC_1 ".
        /// </summary>
        private string GetValidDeviceName(string s7DeviceName)
        {
            var index = s7DeviceName.IndexOf('(');
            var ValidName = index >= 0 ? s7DeviceName.Substring(0, index) : s7DeviceName;
            return ValidName;
        }

        /// <summary>
        /// For every remote point on every port, finds the other port holding the same connection
        /// id. It then sets station name, MAC (the remote device's ChassisId) and port ID on both
        /// ports and both remote points, and records a Connection. Remote points with no matching
        /// device are skipped.
        /// </summary>
        private void CreateConnections(Topology topology)
        {
            foreach (var device1 in topology.DeviceCollection)
            {
                var device = (Device)device1;
                foreach (var portInterface in device.PortList)
                {
                    var port = (Port)portInterface;
                    if (port.RemotePoints.Any())
                    {
                        foreach (var kpv in port.RemotePoints)
                        {
                            var remotePoint = kpv.Value;
                            var connection = new Connection();
                            connection.DeviceA = device;
                            connection.PortA = port;
                            connection.DeviceB = (Device)GetRemoteDevice(topology, port, remotePoint);
                            if (connection.DeviceB != null)
                            {
                                connection.PortB = (Port)GetRemotePort(connection.DeviceB, remotePoint);

                                // Finds the far port's own remote point for this connection so
                                // that end's record is filled as well.
                                var remotePointB = GetRemotePoint(connection.PortB as Port, remotePoint);
                                connection.PortA.RemoteNameOfStation = connection.PortB.NameOfStation;
                                connection.PortA.RemoteMAC = connection.DeviceB.ChassisId;
                                connection.PortA.RemChassisIdSubtype = 0x07;
                                connection.PortA.RemotePortID = connection.PortB.PortID;
                                remotePoint.RemoteNameOfStation = connection.PortB.NameOfStation;
                                remotePoint.RemoteMAC = connection.DeviceB.ChassisId;
                                remotePoint.RemotePortID = connection.PortB.PortID;
                                connection.PortB.RemoteNameOfStation = connection.PortA.NameOfStation;
                                connection.PortB.RemoteMAC = connection.DeviceA.ChassisId;
                                connection.PortB.RemChassisIdSubtype = 0x07;
                                connection.PortB.RemotePortID = connection.PortA.PortID;
                                remotePointB.RemoteNameOfStation = connection.PortA.NameOfStation;
                                remotePointB.RemoteMAC = connection.DeviceA.ChassisId;
                                remotePointB.RemotePortID = connection.PortA.PortID;
                                topology.Connections.Add(connection);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A dictionary's FirstOrDefault yields a default pair when nothing matches, so the result
        /// is null in that case.
        /// </summary>
        private IRemotePoint GetRemotePoint(IPort port, IRemotePoint remotePoint)
        {
            var term = port.RemotePoints.FirstOrDefault(p => p.Value.ConnectionId.Equals(remotePoint.ConnectionId)).Value;
            return term;
        }

        /// <summary>
        /// Excludes the port that holds this exact remote point object, so when both ends are on
        /// the same device the other port is returned; null if none matches.
        /// </summary>
        private IPort GetRemotePort(IDevice device, IRemotePoint remotePoint)
        {
            var port = device.PortList.FirstOrDefault(p => p.RemotePoints.Any(s => s.Value.ConnectionId.Equals(remotePoint.ConnectionId)) && !p.RemotePoints.Any(s => ReferenceEquals(s.Value, remotePoint)));
            return port;
        }

        /// <summary>
        /// Returns the first device in collection order with a port, other than orig, that holds
        /// the same connection id, or null.
        /// </summary>
        private IDevice GetRemoteDevice(Topology topology, IPort orig, IRemotePoint remotePoint)
        {
            foreach (var device in topology.DeviceCollection)
            {
                foreach (var port in device.PortList)
                {
                    if (port.RemotePoints.Any(p => p.Value.ConnectionId == remotePoint.ConnectionId) && !ReferenceEquals(port, orig))
                    {
                        return device;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Take the lower 16 bits of the PN Device ID as the 'classic' Device ID
        /// </summary>
        /// <param name="input">32 bits PN Device ID</param>
        /// <returns>'classic' Device ID (e.g. 0x0301)</returns>
        private int DecodeDeviceId(int input)
        {
            return input & 0xFFFF;
        }

        /// <summary>
        /// Take the higher 16 bits of the PN Device ID as the manufacturer ID
        /// </summary>
        /// <param name="input">32 bits PN Device ID</param>
        /// <returns>Manufacturer ID</returns>
        private int DecodeManufacturerId(int input)
        {
            return input >> 16;
        }

        private string GetSubnetMask(string ipAddress)
        {
            var result = string.Empty;
            if (!string.IsNullOrEmpty(ipAddress))
            {
                result = Default192SubnetMask;
                if (ipAddress.StartsWith("172"))
                {
                    result = Default172SubnetMask;
                }
                if (ipAddress.StartsWith("10"))
                {
                    result = Default10SubnetMask;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the first "X"/"x" plus digits that is followed by a non-parenthesis character
        /// and, later, a closing parenthesis; e.g. "Port 1 (X1 P1)" gives "X1". Empty when nothing
        /// matches or the name is empty.
        /// </summary>
        private string ParseInterfaceXId(string portName)
        {
            var result = string.Empty;
            if (!string.IsNullOrEmpty(portName))
            {
                var regex = new Regex(@"[xX]\d+(?=[^()].*\))");
                var match = regex.Match(portName);
                if (match.Success)
                {
                    result = match.Value;
                }
            }
            return result;
        }
    }
}
