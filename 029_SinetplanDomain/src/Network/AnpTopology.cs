/*
 * Keeps the devices and connections of a network plan and mirrors device changes into a Topology
 * object. Devices and Connections are persisted as XML elements, but the links between ports are
 * not. LoadConnections rebuilds those links after loading by grouping ports on their ConnectionId
 * and wiring each connection whose id is shared by exactly two ports. Device additions and
 * removals take a static lock that is also registered with WPF collection synchronization, so
 * Devices can change off the UI thread while bound. Connection changes first refresh the main
 * interface of both endpoint devices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Xml.Serialization;
using Dorroro.Domain;
using Dorroro.Utilities.SerializableCollections;
using Sinetplan.Domain.Common;

namespace Sinetplan.Domain.Network
{
    /// <summary>
    /// View model for a topoloy which contains devices, the ports of the device
    /// and the connections of the ports
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "Topology")]
    public class AnpTopology : AnpBase
    {
        /// <summary>
        /// Static, so one lock is shared by every topology instance.
        /// </summary>
        private static readonly object syncLock = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="AnpTopology"/> class.
        /// </summary>
        public AnpTopology()
        {
            Devices = new SerializableCollection<IAnpDevice>();
            
            // Registers the lock with WPF binding, so views bound to Devices take the same lock
            // that AddDevice and RemoveDevice use.
            BindingOperations.EnableCollectionSynchronization(Devices, syncLock);
            Connections = new SerializableCollection<IAnpConnection>();

            Topology = new Topology
                {
                    IsStep7 = true
                };
        }

        [XmlIgnore]
        public IAnpDevice GroupedDevice
        {
            get { return groupedDevice; }
            set
            {
                groupedDevice = value;
                OnPropertyChanged("GroupedDevice");
            }
        }

        [XmlIgnore]
        public bool IsTemplate
        {
            get { return isTemplate; }
            set
            {
                isTemplate = value;
                OnPropertyChanged("IsTemplate");
            }
        }

        [XmlIgnore]
        public Topology Topology
        {
            get { return topology; }
            set
            {
                topology = value;
                OnPropertyChanged("Topology");
            }
        }

        [XmlElement(ElementName = "Devices")]
        public SerializableCollection<IAnpDevice> Devices
        {
            get { return devices; }
            set
            {
                devices = value;
                OnPropertyChanged("Devices");
            }
        }

        [XmlElement(ElementName = "Connections")]
        public SerializableCollection<IAnpConnection> Connections
        {
            get { return connections; }
            set
            {
                connections = value;
                OnPropertyChanged("Connections");
            }
        }

        public void AddDevices(IEnumerable<IAnpDevice> anpDevices)
        {
            foreach (var anpDevice in anpDevices)
            {
                AddDevice(anpDevice);
            }
        }

        public void AddDevice(IAnpDevice anpDevice)
        {
            // The Contains check and the Add run under one lock, so two threads cannot add the
            // same device twice.
            lock (syncLock)
            {
                if (Devices.Contains(anpDevice))
                    return;

                Devices.Add(anpDevice);
            }
            // The Topology update runs outside the lock. An entry without an underlying Device is
            // listed but not added to the Topology.
            if (anpDevice.Device != null)
            {
                Topology.AddDevice(anpDevice.Device);
            }
        }

        public void RemoveDevice(IAnpDevice anpDevice)
        {
            lock (syncLock)
            {
                // Unknown devices return early, so the Topology is touched only for devices that
                // were in the list.
                if (!Devices.Contains(anpDevice))
                    return;

                Devices.Remove(anpDevice);
            }
            if (anpDevice.Device != null)
            {
                Topology.RemoveDevice(anpDevice.Device);
            }
        }

        public void RemoveDevices(IEnumerable<IAnpDevice> anpDevices)
        {
            foreach (var anpDevice in anpDevices)
            {
                RemoveDevice(anpDevice);
            }
        }

        public void LoadConnections()
        {
            // Maps each ConnectionId to the devices that hold a port with it; a device is added
            // once for each such port.
            var deviceDictionary = new Dictionary<int, List<IAnpDevice>>();
            foreach (var device in Devices)
            {
                foreach (var port in device.Ports)
                {
                    if (!deviceDictionary.ContainsKey(port.ConnectionId))
                        deviceDictionary[port.ConnectionId] = new List<IAnpDevice>();

                    deviceDictionary[port.ConnectionId].Add(device);
                }
            }

            foreach (var connection in Connections)
            {
                List<IAnpDevice> connetionDevice;
                var deviceList = new List<IAnpPort>();
                if (deviceDictionary.TryGetValue(connection.Id, out connetionDevice))
                {
                    deviceList = connetionDevice
                                      .SelectMany(p => p.Ports.Where(s => s.ConnectionId == connection.Id))
                                      .ToList();
                }

                // Only a connection with exactly two matching ports is wired. For devices A then
                // B, each holding one port with id 5, A's port becomes the source and B's the
                // destination, following the order of Devices. Any other count leaves the
                // connection as it was.
                if (deviceList.Count == 2)
                {
                    connection.SourcePort = deviceList[0];
                    connection.DestinationPort = deviceList[1];
                    // Each port points at the other, so HasNeighbor becomes true on both. The
                    // owning devices are then found again by searching the grouped devices for
                    // each port.
                    connection.SourcePort.RemotePort = connection.DestinationPort;
                    connection.DestinationPort.RemotePort = connection.SourcePort;
                    connection.SourceDevice = connetionDevice.FirstOrDefault(p => p.Ports.Contains(connection.SourcePort));
                    connection.DestinationDevice = connetionDevice.FirstOrDefault(p => p.Ports.Contains(connection.DestinationPort));
                }
            }
        }

        /// <summary>
        /// Follows a device rename. Ports whose station name equals the old name get the new name
        /// and their own device's chassis id as MAC. Ports whose remote station name contains the
        /// old name take the name and chassis id of the device owning their RemotePort, and so do
        /// matching remote points. Every port must have a non-null Port.
        /// </summary>
        private void UpdatePorts(IAnpDevice clone, string newDeviceName)
        {
            foreach (var d in Devices)
            {
                foreach (var port in d.Ports)
                {
                    if (port.Port.NameOfStation == clone.Name)
                    {
                        //update name of station
                        port.Port.NameOfStation = newDeviceName;
                        port.Port.MAC = d.Device.ChassisId;
                    }
                    if (port.Port.RemoteNameOfStation.Contains(clone.Name))
                    {
                        var remoteDevice = Devices.FirstOrDefault(p => p.Ports.Contains(port.RemotePort));
                        if (remoteDevice != null)
                        {
                            port.Port.RemoteNameOfStation = remoteDevice.Name;
                            port.Port.RemoteMAC = remoteDevice.Device.ChassisId;
                            foreach (var remotePoint in port.Port.RemotePoints.Values)
                            {
                                if (remotePoint.RemoteNameOfStation == clone.Name)
                                {
                                    remotePoint.RemoteNameOfStation = port.Port.RemoteNameOfStation;
                                    remotePoint.RemoteMAC = port.Port.RemoteMAC;
                                }
                            }
                        }
                    }
                }
            }
        }

        private void UpdatePorts(IAnpInterface anpInterface, IPnInterface pnInterface)
        {
            foreach (var anpPort in anpInterface.Ports)
            {
                // PortId is read through its getter, so while an old Port is still attached the
                // match uses that port's PortGlobalIndex - 1. For example, PortId 0 selects the
                // port with PortIfIndex 1; with no match, Port becomes null.
                anpPort.Port = pnInterface.PortList.FirstOrDefault(p => p.PortIfIndex - 1 == anpPort.PortId);
            }
        }

        public void AddConnection(IEnumerable<IAnpConnection> newConnections)
        {
            foreach (var newConnection in newConnections)
            {
                AddConnection(newConnection);
            }
        }

        public void AddConnection(IAnpConnection newConnection)
        {
            // Main interfaces are refreshed only when both endpoint devices are set, and before
            // the connection is listed. A connection already in the list is not added again.
            if (newConnection.SourceDevice != null && newConnection.DestinationDevice != null)
            {
                newConnection.SourceDevice.UpdateMainInterface();
                newConnection.DestinationDevice.UpdateMainInterface();
            }

            if (!Connections.Contains(newConnection))
                Connections.Add(newConnection);
        }

        public void RemoveConnection(IAnpConnection removedConnection)
        {
            if (removedConnection == null)
                return;

            // Both endpoint devices must be set, since they are refreshed unconditionally here.
            removedConnection.SourceDevice.UpdateMainInterface();
            removedConnection.DestinationDevice.UpdateMainInterface();

            if (Connections.Contains(removedConnection))
                Connections.Remove(removedConnection);
        }

        #region Private Declarations

        private SerializableCollection<IAnpDevice> devices;
        private SerializableCollection<IAnpConnection> connections;
        private Topology topology;
        private bool isTemplate;
        private IAnpDevice groupedDevice;

        #endregion
    }
}
