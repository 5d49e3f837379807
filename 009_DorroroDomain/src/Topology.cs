/*
 * Maintains a topology of scanned network devices. It works out port-to-port connections from each
 * port's neighbor records, tracks device and port changes, and saves and loads itself as XML.
 * Devices added through AddDevice or AddDevices get weak listeners, which queue changed ports in
 * ChangedPorts and changed devices in ChangedDevices. Each assignment to IsTopologyReady drains
 * both queues: ports become entries in AddedConnections, and devices marked Missing lose their
 * connections. The setter then raises TopologyUpdated. Connection building runs CreateConnections,
 * then GetDevice for the remote device, then FindRemotePort. XML text passes through
 * FixSerializedXml on load and clone, followed by a rebuild of the connections.
 */
namespace Dorroro.Domain
{
    #region using...
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml;
    using System.Xml.Serialization;
    using Dorroro.Domain.Events;
    using Dorroro.Domain.Gsdml;
    using Dorroro.Domain.UnmanagedSwitchDetection;
    using Velteza.Common.Extensions;
    using Velteza.Common.WeakReferences;
    using Velteza.PlatformDependent.Collections.SerializableCollections;
    using Velteza.Scanner.Domain.Helper;
    using Velteza.Services.Xml;
    #endregion using...

    /// <summary>
    /// Only public read/write members without XmlIgnore round-trip through the XmlSerializer.
    /// Connections, ProjectName, IsOnline, IsPdRealData and IsGsdmlUpdated come back with their
    /// constructor or default values. Internal and private state is not written at all, including
    /// RealConnections, AddedConnections and the change queues.
    /// </summary>
    [Serializable]
    public class Topology : ITopology, Velteza.Scanner.Domain.Interfaces.IScannerTopology, INotifyPropertyChanged
    {
        /// <summary>
        /// Shared by every call to FixSerializedXml. It matches numeric character references with
        /// one or two upper-case hex digits, and group 1 holds the digits.
        /// </summary>
        private static Regex fixSerializationRegex = new Regex("&#x([0-9A-F]{1,2});");
        /// <summary>
        /// Guards adding, removing, MAC lookup, Clear and the first half of Refresh. The name and
        /// IP queries and GetDevice(IPort) lock DeviceCollection.SyncObject instead, so holding one
        /// of these locks does not hold the other.
        /// </summary>
        private readonly object deviceCollectionSyncLock = new object();
        private bool isTopologyReady;

        private bool isGsdmlUpdated;

        /// <summary>
        /// Only the constructor creates the connection lists and change queues, so every other
        /// method can assume they are non-null.
        /// </summary>
        public Topology()
        {
            DeviceCollection = new SerializableCollection<IDevice>();
            Connections = new ConnectionList();
            RealConnections = new ConnectionList();
            ChangedPorts = new List<IPort>();
            ChangedDevices = new List<IDevice>();
            // This assignment goes through the setter. The value stays false, so no switches are
            // inserted and PropertyChanged is not raised, but the empty queues are processed and
            // TopologyUpdated fires before anyone can subscribe.
            this.IsTopologyReady = false;
            this.Name = string.Empty;
        }

        /// <summary>
        /// Raised on every assignment to IsTopologyReady, including assignments that do not change
        /// the value.
        /// </summary>
        public event EventHandler<EventArgs> TopologyUpdated;

        public SerializableCollection<IDevice> DeviceCollection { get; set; }

        [XmlIgnore]
        public IEnumerable<Velteza.Scanner.Domain.Interfaces.IScannerDevice> Devices
        {
            // Each read builds a new list copy. Cast throws InvalidCastException if any device
            // does not implement IScannerDevice.
            get { return DeviceCollection.Cast<Velteza.Scanner.Domain.Interfaces.IScannerDevice>().ToList(); }
        }

        /// <summary>
        /// The PC device can sit outside DeviceCollection. GetDevice(IPort) and CreateConnections()
        /// add it to their searches separately.
        /// </summary>
        public Device DorroroPC { get; set; }

        [XmlIgnore]
        public bool IsPdRealData { get; set; }

        [XmlIgnore]
        public bool IsGsdmlUpdated
        {
            get
            {
                return this.isGsdmlUpdated;
            }

            set
            {
                this.isGsdmlUpdated = value;
                this.OnPropertyChanged("IsGsdmlUpdated");
            }
        }

        [XmlIgnore]
        public ConnectionList Connections { get; set; }

        [XmlIgnore]
        public string ProjectName { get; set; }

        private void OnTopologyUpdated()
        {
            // The handler is copied to a local so a subscriber removed between the null check and
            // the call cannot cause a NullReferenceException.
            var handler = this.TopologyUpdated;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        /// <summary>
        /// Step order matters here. InsertSwitches runs only on a false-to-true transition, while
        /// the field is still false, so Device_PropertyChanged ignores any property changes raised
        /// during switch insertion.
        /// </summary>
        public bool IsTopologyReady
        {
            get
            {
                return this.isTopologyReady;
            }

            set
            {
                if (this.isTopologyReady == false && value == true)
                {
                    this.InsertSwitches();
                }

                // Ports are processed before devices. Devices now flagged Missing then have their
                // ports' connections removed from Connections and RealConnections, but not from
                // AddedConnections.
                ProcessChangedPorts();
                ProcessChangedDevices();
                this.OnTopologyUpdated();
                // The processing above runs on every assignment, but PropertyChanged fires only
                // when the value actually changes.
                if (this.isTopologyReady != value)
                {
                    this.isTopologyReady = value;
                    this.OnPropertyChanged("IsTopologyReady");
                }
            }
        }

        [XmlIgnore]
        public bool IsOnline { get; set; }

        public bool IsStep7 { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// ProcessChangedPorts checks this list before replacing a switch-group port's connections.
        /// Refresh and ClearConnections empty it.
        /// </summary>
        internal ConnectionList RealConnections { get; set; }

        /// <summary>
        /// Guarded by its own SyncRoot in both RegisterChangedPort and ProcessChangedPorts.
        /// </summary>
        private List<IPort> ChangedPorts { get; set; }

        /// <summary>
        /// Filled only by RunState changes that arrive while the topology is ready. The next
        /// IsTopologyReady assignment empties it.
        /// </summary>
        private List<IDevice> ChangedDevices { get; set; }

        [XmlIgnore]
        public Velteza.Scanner.Domain.Interfaces.IScannerDevice ScannerPc
        {
            get { return this.DorroroPC; }
        }

        /// <summary>
        /// Both CreateConnections() and ProcessChangedPorts write here. AddConnections copies the
        /// contents into Connections and RealConnections, and ClearConnections empties it together
        /// with its SwitchConnections.
        /// </summary>
        internal readonly ConnectionList AddedConnections = new ConnectionList();

        /// <summary>
        /// Gets the IScannerDevice from a neighbor port
        /// </summary>
        /// <param name="remotePoint">The neighbor port.</param>
        /// <returns>The IScannerDevice, or null if no equivalent device found.</returns>     
        public IDevice GetDevice(IDevice sourceDevice, IPort sourcePort, RemotePoint remotePoint)
        {
            // MAC, name and port ID are lowered with the invariant culture, so the comparisons
            // below on lowered port values ignore case.
            string mac = remotePoint.RemoteMAC.ToLower(CultureInfo.InvariantCulture);
            string nameOfStation = remotePoint.RemoteNameOfStation.ToLower(CultureInfo.InvariantCulture);
            var portId = remotePoint.RemotePortID.ToLower(CultureInfo.InvariantCulture);
            PortChassisIdSubtype subType = PortChassisIdSubtype.Unknown;

            // Without a name of station, an empty or all-zero MAC gives nothing to search by, so
            // null is returned. When a name is present, a zero MAC still passes through.
            if (nameOfStation.Length == 0)
            {
                if (mac == "00:00:00:00:00:00" || mac.Length == 0)
                {
                    return null;
                }
            }

            // Is it us?
            if (this.DorroroPC != null)
            {
                // Either the name or the MAC matching the PC is enough. The PC's stored values are
                // compared as they are, without lowering.
                if (nameOfStation == this.DorroroPC.NameOfStation || mac == this.DorroroPC.ChassisId)
                {
                    return this.DorroroPC;
                }
            }

            // If the portid is in the form	"1.2.3.4", then it is a serial number
            if (portId.Split('.').Count() > 1)
            {
                var devlist = this.DeviceCollection.Where(s => !s.IsDuplicated && s.PortList.Any(p => p.PortID.ToLower(CultureInfo.InvariantCulture) == portId));

                if (devlist != null && devlist.Count() == 1)
                {
                    return devlist.FirstOrDefault();
                }
            }

            // Maybe it is a Step7 device
            foreach (IDevice device in this.DeviceCollection)
            {
                if (!device.IsDuplicated)
                {
                    foreach (var port in device.PortList.Where(p => (p.RemoteMAC.ToLower(CultureInfo.InvariantCulture) == mac && p.RemoteNameOfStation.ToLower(CultureInfo.InvariantCulture) == nameOfStation)))
                    {
                        subType = (PortChassisIdSubtype)port.RemChassisIdSubtype;
                    }
                }
            }

            // With a MAC subtype the MAC lookup decides alone. A null result there is returned
            // without trying the name of station.
            if (subType == PortChassisIdSubtype.MacAddress)
            {
                return this.GetDeviceByMac(mac);
            }

            if (nameOfStation.Length != 0)
            {
                // Candidates are non-duplicated devices whose interfaces or ports carry the name,
                // compared ignoring case.
                IList<IDevice> devices = this.DeviceCollection.Where(d => !d.IsDuplicated && (d.Interfaces.Any(p => string.Equals(p.NameOfStation, nameOfStation, StringComparison.OrdinalIgnoreCase)) || d.PortList.Any(p => string.Equals(p.NameOfStation, nameOfStation, StringComparison.OrdinalIgnoreCase)))).ToList();
                if (devices.Any())
                {
                    if (devices.Count == 1)
                    {
                        var result = devices.FirstOrDefault();
                        if (result != null)
                        {
                            // A single candidate is rejected if it is flagged Problem,
                            // DuplicatedIp or DuplicatedName. The method then reaches the final
                            // return null without trying the MAC.
                            if (!result.RunState.HasFlag(DeviceTopologyState.Problem) &&
                                !result.RunState.HasFlag(DeviceTopologyState.DuplicatedIp) &&
                                !result.RunState.HasFlag(DeviceTopologyState.DuplicatedName))
                            {
                                return result;
                            }
                        }
                    }
                    else
                    {
                        // With several candidates, matching the MAC narrows the set. If nothing
                        // remains, the search widens to non-duplicated devices whose own
                        // NameOfStation matches.
                        if (!string.IsNullOrEmpty(mac))
                        {
                            devices = devices.Where(d => !d.IsDuplicated && d.HasMac(mac)).ToList();
                        }

                        if (!devices.Any())
                        {
                            devices = this.DeviceCollection.Where(p => !p.IsDuplicated && string.Equals(p.NameOfStation, nameOfStation, StringComparison.OrdinalIgnoreCase)).ToList();
                        }

                        // Among the remaining candidates, it keeps a device that has a remote
                        // point naming sourcePort's ID and name back, compared case-sensitively.
                        // The first such device is returned, or null if none match.
                        var connected = devices.Where(d => d.PortList.Any(p => p.RemotePoints.Values.Any(r => r.RemotePortID == sourcePort.PortID && r.RemoteNameOfStation == sourcePort.NameOfStation)));
                        return connected.FirstOrDefault();
                    }
                }
            }
            else
            {
                // Here the name is empty, so the earlier check guarantees a non-empty, non-zero
                // MAC.
                return this.DeviceCollection.FirstOrDefault(d => !d.IsDuplicated && d.HasMac(mac));
            }

            return null;
        }

        /// <summary>
        /// Gets the IScannerDevice by mac address
        /// </summary>
        /// <param name="mac">The mac address.</param>
        /// <returns>The IScannerDevice, or null if no equivalent device found.</returns>
        public IDevice GetDeviceByMac(string mac)
        {
            lock (this.deviceCollectionSyncLock)
            {
                // Dashes become colons and the result is lowered. For example, "AA-BB-CC-DD-EE-FF"
                // is searched as "aa:bb:cc:dd:ee:ff". The first non-duplicated match wins.
                var normalized = mac;
                if (mac.Contains("-"))
                {
                    normalized = mac.Replace("-", ":");
                }

                normalized = normalized.ToLower(CultureInfo.InvariantCulture);

                return this.DeviceCollection.FirstOrDefault(d => !d.IsDuplicated && d.HasMac(normalized));
            }
        }

        public void AddDevice(Velteza.Scanner.Domain.Interfaces.IScannerDevice scannerDevice)
        {
            lock (this.deviceCollectionSyncLock)
            {
                // Objects that are not IDevice, and devices already in the collection, are ignored
                // without error.
                var device = scannerDevice as IDevice;

                if (device != null)
                {
                    if (!this.DeviceCollection.Contains(device))
                    {
                        this.DeviceCollection.AddItems(new List<IDevice> { device });
                        // Counter is the collection size right after this add, so the third device
                        // added gets 3.
                        device.Counter = this.DeviceCollection.Count;
                        // Register PropertyChanged
                        WeakEventManager.AddWeakEventListener<INotifyPropertyChanged, PropertyChangedEventArgs>(device, "PropertyChanged", this.Device_PropertyChanged);
                        // Register PortConnectionsUpdate
                        WeakEventManager.AddWeakEventListener<IDevice, PortConnectionChangedEventArgs>(device, "PortConnectionsUpdate", this.Topology_PortConnectionsUpdate);
                    }
                }
            }
        }

        public void AddDevices(IList<Velteza.Scanner.Domain.Interfaces.IScannerDevice> scannerDevices)
        {
            // Items that are not IDevice are dropped before delegating to the IDevice overload.
            var devices = scannerDevices.Where(d => d is IDevice).Cast<IDevice>().ToList();
            this.AddDevices(devices);
        }

        public void AddDevices(IList<IDevice> devices)
        {
            lock (this.deviceCollectionSyncLock)
            {
                // Membership is checked against the collection only, before anything is added.
                var missing = devices.Where(d => !this.DeviceCollection.Contains(d)).ToList();
                if (missing.Any())
                {
                    this.DeviceCollection.AddItems(missing);
                }

                foreach (var device in missing)
                {
                    // Every device in one batch gets the count after the whole batch. With 2
                    // existing devices and 3 added, each new device gets 5.
                    device.Counter = this.DeviceCollection.Count;
                    // Register PropertyChanged
                    WeakEventManager.AddWeakEventListener<INotifyPropertyChanged, PropertyChangedEventArgs>(device, "PropertyChanged", this.Device_PropertyChanged);
                    // Register PortConnectionsUpdate
                    WeakEventManager.AddWeakEventListener<IDevice, PortConnectionChangedEventArgs>(device, "PortConnectionsUpdate", this.Topology_PortConnectionsUpdate);
                }
            }
        }

        public void RemoveDevice(Velteza.Scanner.Domain.Interfaces.IScannerDevice scannerDevice)
        {
            lock (this.deviceCollectionSyncLock)
            {
                var device = scannerDevice as IDevice;
                if (device != null)
                {
                    if (this.DeviceCollection.Contains(device))
                    {
                        this.DeviceCollection.RemoveItems(new List<IDevice> { device });
                    }
                }
            }
        }

        public void RemoveDevice(string mac)
        {
            lock (this.deviceCollectionSyncLock)
            {
                // GetDeviceByMac takes deviceCollectionSyncLock again. C# locks are re-entrant on
                // the same thread, so this nested acquisition does not deadlock.
                Velteza.Scanner.Domain.Interfaces.IScannerDevice device = this.GetDeviceByMac(mac);
                if (device != null)
                {
                    this.DeviceCollection.RemoveItems(new List<IDevice> { (IDevice)device });
                }
            }
        }

        public void RemoveDevices(IList<Velteza.Scanner.Domain.Interfaces.IScannerDevice> scannerDevices)
        {
            lock (this.deviceCollectionSyncLock)
            {
                // Non-IDevice items are skipped. The cast to Device below throws
                // InvalidCastException for an IDevice that is not a Device.
                var devices = scannerDevices.Where(p => p is IDevice).Cast<IDevice>().ToList();
                if (devices.Any())
                {
                    this.DeviceCollection.RemoveItems(devices);
                }

                foreach (var device in devices)
                {
                    // Unregister PropertyChanged
                    WeakEventManager.RemoveWeakEventListener<INotifyPropertyChanged, PropertyChangedEventArgs>(device, this.Device_PropertyChanged);
                    // Unregister PortConnectionsUpdate
                    WeakEventManager.RemoveWeakEventListener<Device, PortConnectionChangedEventArgs>((Device)device, this.Topology_PortConnectionsUpdate);
                }
            }
        }

        public void Clear()
        {
            // Make sure we unregister the weak events
            lock (this.deviceCollectionSyncLock)
            {
                // Listeners are removed at every level: devices, module IM records, interfaces
                // with their IM records and port lists, ports, and then connections. Every device
                // must be a Device for the cast.
                foreach (var device in this.DeviceCollection)
                {
                    WeakEventManager.RemoveWeakEventListener<INotifyPropertyChanged, PropertyChangedEventArgs>(device, this.Device_PropertyChanged);
                    WeakEventManager.RemoveWeakEventListener<Device, PortConnectionChangedEventArgs>((Device)device, this.Topology_PortConnectionsUpdate);
                    WeakEventManager.RemoveWeakEventListener<IDevice>(device);

                    foreach (var module in device.Modules)
                    {
                        WeakEventManager.RemoveWeakEventListener<IMData>(module.IMRecord);
                    }

                    foreach (var pnInterface in device.Interfaces)
                    {
                        WeakEventManager.RemoveWeakEventListener<IPnInterface>(pnInterface);
                        WeakEventManager.RemoveWeakEventListener<IMData>(pnInterface.ImRecord);
                        WeakEventManager.RemoveWeakEventListener<SerializableCollection<IPort>>(pnInterface.PortList);
                        foreach (var port in pnInterface.PortList)
                        {
                            WeakEventManager.RemoveWeakEventListener<IPort>(port);
                        }
                    }
                }

                foreach (var conn in this.Connections)
                {
                    WeakEventManager.RemoveWeakEventListener<Connection>(conn);
                }

                // RealConnections and AddedConnections are not emptied here.
                this.DeviceCollection.Clear();
                this.Connections.Clear();
                // This runs through the setter after the devices are gone. Queued ports mostly
                // find no owner, and TopologyUpdated fires even if the flag was already false.
                this.IsTopologyReady = false;
            }
        }

        private void Topology_PortConnectionsUpdate(object sender, PortConnectionChangedEventArgs e)
        {
            // Unlike Device_PropertyChanged, this handler queues ports regardless of
            // IsTopologyReady.
            this.RegisterChangedPort(e.Port);
        }

        private void Device_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes raised before the topology is ready, or during InsertSwitches in the setter,
            // are dropped rather than queued.
            if (!this.IsTopologyReady)
            {
                return;
            }

            switch (e.PropertyName)
            {
                // Only RunState and RemoteNameOfStation are acted on, and only when the sender has
                // the matching interface type. All other property names are ignored.
                case nameof(IDevice.RunState):
                    var device = sender as IDevice;
                    if (device != null)
                    {
                        this.RegisterChangedDevice(device);
                    }

                    break;
                case nameof(IPort.RemoteNameOfStation):
                    var port = sender as IPort;
                    if (port != null)
                    {
                        this.RegisterChangedPort(port);
                    }

                    break;
            }
        }

        public void UpdateScannerPc(Velteza.Scanner.Domain.Interfaces.IScannerDevice dorroroPc)
        {
            // The PC is looked up by its chassis ID through the MAC lookup, which normalizes the
            // ID first.
            IDevice device = this.GetDeviceByMac(dorroroPc.ChassisId);

            if (device == null)
            {
                // No collection device has this MAC, so the passed object itself becomes the PC.
                // It must be a Device or the cast throws.
                this.DorroroPC = (Device)dorroroPc;
            }
            else
            {
                // An existing PC is kept even if a different collection device matched. Only the
                // found device's values are used to fill in a missing PC.
                if (this.DorroroPC == null)
                {
                    this.DorroroPC = (Device)device;
                }

                // In both branches, the chassis ID and IP address are copied from the argument.
                this.DorroroPC.ChassisId = dorroroPc.ChassisId;
                this.DorroroPC.IPAddress = dorroroPc.IpAddress;
            }
        }

        public IDevice GetDeviceByRemoteMac(string mac)
        {
            // Returns the first non-duplicated device whose GetPortByRemoteMac finds a port, or
            // null.
            return this.DeviceCollection.FirstOrDefault(device => !device.IsDuplicated && device.GetPortByRemoteMac(mac) != null);
        }

        public void Serialize(string filename)
        {
            // This changes the live topology: every module loses its ConfigurationRecords and
            // every submodule gets a fresh IoData, so that data is gone from memory after saving.
            this.ClearIoCheckParameters();
            XmlSerializer serializer = XmlService.CreateInstanceOfXmlSerializer(typeof(Topology));

            string xmlString;
            using (var stringWriter = new StringWriterWithEncoding(Encoding.UTF8))
            {
                // With CheckCharacters off, the writer does not throw on characters XML forbids.
                // FixSerializedXml then removes the numeric references it finds before the text
                // reaches the file.
                var settings = new XmlWriterSettings() { Indent = true, IndentChars = "  ", CheckCharacters = false };
                using (var xmlTextWriter = XmlWriter.Create(stringWriter, settings))
                {
                    serializer.Serialize(xmlTextWriter, this);
                    xmlString = stringWriter.ToString();
                }
            }

            string fixedXml = FixSerializedXml(xmlString);
            // StreamWriter(string) overwrites any existing file.
            using (StreamWriter file = new StreamWriter(filename))
            {
                file.Write(fixedXml);
            }
        }

        private void ClearIoCheckParameters()
        {
            // The loop covers collection devices only, not the PC device.
            foreach (var device in this.DeviceCollection)
            {
                foreach (var module in device.Modules)
                {
                    module.ConfigurationRecords = null;

                    foreach (var subModule in module.Submodules)
                    {
                        subModule.IoDataInfo = new IoData();
                    }
                }
            }
        }

        public static Topology Deserialize(string filename)
        {
            Topology result = null;

            using (StreamReader file = new StreamReader(filename))
            {
                // The whole file is read into memory and parsed by DeserializeXml.
                string fileContents = file.ReadToEnd();
                result = DeserializeXml(fileContents);
            }

            return result;
        }

        public static Topology DeserializeXml(string xml)
        {
            Topology result = null;
            // A null string stays null here, and StringReader then throws ArgumentNullException.
            string fixedXml = FixSerializedXml(xml);

            using (StringReader reader = new StringReader(fixedXml))
            {
                XmlSerializer serializer = XmlService.CreateInstanceOfXmlSerializer(typeof(Topology));

                result = (Topology)serializer.Deserialize(reader);
            }

            // Deserialized devices never went through AddDevice, so PropertyChanged listeners are
            // attached here. PortConnectionsUpdate listeners are not attached.
            result.RegisterDevicePropertyChangedHandlers();
            // Connections are not serialized, so Refresh rebuilds them from the port neighbor
            // data.
            result.Refresh();
            return result;
        }

        /// <summary>
        /// Removes illegal XML characters from serialized XML string before XML parsing.
        /// </summary>
        public static string FixSerializedXml(string serialized)
        {
            if (serialized == null)
            {
                return null;
            }

            // The pattern only matches upper-case hex references with one or two digits, so only
            // code points up to 0xFF are checked. For example, "&#x1;" is removed and "&#x9;" is
            // kept because a tab is a valid XML character.
            string fixedXml = fixSerializationRegex.Replace(serialized, match => MatchValidStringValue(match));
            fixSerializationRegex = new Regex("&#x([0-9A-F]{1,2});");
            // Every occurrence of the text is renamed, including occurrences inside element
            // content.
            fixedXml = fixedXml.Replace("PeServiceRequestId", "ServiceRequestId");
            return fixedXml;
        }

        private static string MatchValidStringValue(Match match)
        {
            string characterHexValue = match.Groups[1].Value;
            int characterCodeValue = 0;
            // One or two hex digits parse to at most 0xFF, so the range check always passes for
            // this pattern. "&#x0B;" gives 11, which is not an XML character, so it is removed.
            // "&#x20;" is kept.
            if (int.TryParse(characterHexValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture.NumberFormat, out characterCodeValue) &&
                characterCodeValue >= 0 && characterCodeValue <= 0xFFFF)
            {
                if (!XmlConvert.IsXmlChar(((char)characterCodeValue)))
                {
                    // invalid character => remove
                    return string.Empty;
                }
                else
                {
                    // valid character => keep
                    return match.Value;
                }
            }
            else
            {
                return match.Value;
            }
        }

        public string FindUnusedIpAddress(string startingAddress, string subnet)
        {
            // Checks candidates against the whole DeviceCollection.
            return this.FindUnusedIpAddress(this.DeviceCollection, startingAddress, subnet);
        }

        public string FindUnusedIpAddress(IEnumerable<IDevice> devices, string startingAddress, string subnet)
        {
            // must have valid netmask before doing anything
            string firstIpAddress = startingAddress;
            if (string.IsNullOrEmpty(firstIpAddress) || firstIpAddress == "0.0.0.0")
            {
                firstIpAddress = "192.168.0.1";
            }

            if (string.IsNullOrEmpty(subnet) || subnet == "0.0.0.0")
            {
                subnet = "255.255.255.0";
            }

            // try the first available IP
            string newAddress = null;
            IPAddress sub = IPAddress.Parse(subnet);
            IPAddress first = IPAddress.Parse(firstIpAddress);
            IPAddress loop = first.GetBroadcastAddress(sub);

            // start one before broadcast as broadcast doesn't work
            IPAddress test = loop.Decrement();
            test = test.Decrement();

            // the current list is not sorted, so we need to wrap properly
            IPAddress end = first;

            // loop until we find an available address
            while (test.IsInSameSubnet(first, sub) && string.IsNullOrEmpty(newAddress))
            {
                if (!this.ContainsIP(devices, test.ToString()))
                {
                    newAddress = test.ToString();
                }

                // walk down the subnet
                test = test.Decrement();

                // are we at the end of our starting address
                if (test.Equals(end))
                {
                    test = test.Decrement();
                    end = test;
                }
            }

            return newAddress;
        }

        private void RegisterChangedDevice(IDevice device)
        {
            // Null and already-queued devices are ignored.
            if (device != null && this.ChangedDevices.Contains(device) == false)
            {
                this.ChangedDevices.Add(device);
            }
        }

        private void RegisterChangedPort(IPort port)
        {
            // This is the same lock ProcessChangedPorts holds. A port queued from another thread
            // during processing waits and then survives the Clear at the end. Because processing
            // iterates a ToList copy, an add from the same thread does not break the loop, but
            // that entry is removed by the Clear.
            lock (((ICollection)this.ChangedPorts).SyncRoot)
            {
                if (this.ChangedPorts.Contains(port) == false)
                {
                    this.ChangedPorts.Add(port);
                }
            }
        }

        private void ProcessChangedDevices()
        {
            foreach (var device in this.ChangedDevices)
            {
                // Only devices flagged Missing are acted on. The others simply leave the queue.
                if (device.RunState.HasFlag(DeviceTopologyState.Missing))
                {
                    foreach (var p in device.PortList)
                    {
                        this.Connections.RemoveConnections(p);
                        this.RealConnections.RemoveConnections(p);
                    }

                    // After their connections are dropped from both lists, the device resets its
                    // own connection state.
                    device.ResetConnections();
                }
            }

            this.ChangedDevices.Clear();
        }

        private void ProcessChangedPorts()
        {
            lock (((ICollection)this.ChangedPorts).SyncRoot)
            {
                foreach (var port in this.ChangedPorts.ToList())
                {
                    // GetDevice(IPort) searches the collection and then the PC. A port with no
                    // owner produces nothing and is still removed from the queue.
                    IDevice device = this.GetDevice(port);

                    if (device != null && port != null)
                    {
                        var tempConnections = this.CreateConnections(device, port);
                        // For a port in a switch group, the port's connections in AddedConnections
                        // are replaced only when RealConnections does not already contain the new
                        // set. Other ports are always replaced.
                        if (port.SwitchGroup != 0)
                        {
                            if (!this.RealConnections.ContainsRange(tempConnections))
                            {
                                this.AddedConnections.RemoveConnections(port);
                                this.AddedConnections.AddRange(tempConnections);
                            }
                        }
                        else
                        {
                            this.AddedConnections.RemoveConnections(port);
                            this.AddedConnections.AddRange(tempConnections);
                        }
                    }
                }

                this.ChangedPorts.Clear();
            }
        }

        public void RegisterDevicePropertyChangedHandlers()
        {
            foreach (var device in this.DeviceCollection)
            {
                // Only PropertyChanged is attached; PortConnectionsUpdate listeners are not
                // registered here.
                WeakEventManager.AddWeakEventListener<INotifyPropertyChanged, PropertyChangedEventArgs>(device, "PropertyChanged", this.Device_PropertyChanged);
            }
        }

        public Topology DeepClone()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                XmlSerializer serializer = XmlService.CreateInstanceOfXmlSerializer(typeof(Topology));
                // Unlike Serialize, IO check parameters are not cleared here, so the live topology
                // is left unchanged.
                serializer.Serialize(stream, this);

                stream.Position = 0;
                var reader = new StreamReader(stream);
                var serialized = reader.ReadToEnd();
                var fixedXml = FixSerializedXml(serialized);
                var xmlReader = new StringReader(fixedXml);

                // The clone gets no property-change listeners and no UpdateDevices call. XmlIgnore
                // members and event subscribers are not carried over.
                var result = (Topology)serializer.Deserialize(xmlReader);

                // Connections are rebuilt by the route IsStep7 selects, the same branch Refresh
                // uses.
                if (!result.IsStep7)
                {
                    result.InsertSwitches();
                }
                else
                {
                    result.AddConnections();
                }

                return result;
            }
        }

        public bool ContainsDeviceName(string nameOfStation)
        {
            lock (this.DeviceCollection.SyncObject)
            {
                // The comparison is exact and case-sensitive, at both device level and interface
                // level.
                var result = this.DeviceCollection.Any(d => d.NameOfStation == nameOfStation);
                result |= this.DeviceCollection.Any(d => d.Interfaces.Any(c => c.NameOfStation == nameOfStation));

                return result;
            }
        }

        public bool ContainsDeviceName(string nameOfStation, IPnInterfaceBase device)
        {
            lock (this.DeviceCollection.SyncObject)
            {
                // The excluded object is compared by reference. Passing a device or one of its
                // interfaces asks whether some other object already holds the name.
                var result = this.DeviceCollection.Any(d => (d.NameOfStation == nameOfStation) && (d != device));
                result |= this.DeviceCollection.Any(d => d != device && d.Interfaces.Any(c => c != device && c.NameOfStation == nameOfStation && c != device));

                return result;
            }
        }

        public bool ContainsIP(string ip)
        {
            return this.ContainsIP(this.DeviceCollection, ip);
        }

        public bool ContainsIP(IEnumerable<IDevice> devices, string ip)
        {
            lock (this.DeviceCollection.SyncObject)
            {
                var result = devices.Any(d => d.IPAddress == ip);
                result |= devices.Any(d => d.Interfaces.Any(c => c.IpAddress == ip));

                return result;
            }
        }

        public bool ContainsIP(string ip, IPnInterfaceBase device)
        {
            lock (this.DeviceCollection.SyncObject)
            {
                // The same check as above, but the given device or interface is excluded by
                // reference, as in ContainsDeviceName.
                var result = this.DeviceCollection.Any(d => d.IPAddress == ip && d != device);
                result |= this.DeviceCollection.Any(d => d != device && d.Interfaces.Any(c => c.IpAddress == ip && c != device));
                return result;
            }
        }

        internal IDevice GetDevice(IPort port)
        {
            lock (this.DeviceCollection.SyncObject)
            {
                // The first collection device containing the port wins, and the PC is consulted
                // only after that.
                foreach (IDevice device in this.DeviceCollection)
                {
                    if (device.ContainsPort(port))
                    {
                        return device;
                    }
                }

                if (this.DorroroPC != null && this.DorroroPC.ContainsPort(port))
                {
                    return this.DorroroPC;
                }

                return null;
            }
        }

        /// <summary>
        /// Creates the connections.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="port">The port.</param>
        private IEnumerable<Connection> CreateConnections(IDevice device, IPort port)
        {
            var tempConnections = new List<Connection>();
            // Ports with neither a remote name nor a neighbor produce an empty list.
            if (port.RemoteNameOfStation.Length != 0 || port.HasNeighbor)
            {
                foreach (RemotePoint rp in port.RemotePoints.Values.ToList())
                {
                    if (rp != null)
                    {
                        IDevice remoteDevice = this.GetDevice(device, port, rp);
                        // When matching by name and ID fails, the MAC lookup with dash
                        // normalization is tried.
                        if (remoteDevice == null && !string.IsNullOrEmpty(rp.RemoteMAC))
                        {
                            remoteDevice = this.GetDeviceByMac(rp.RemoteMAC);
                        }

                        // Remote devices flagged Missing never get connections.
                        if (remoteDevice != null && !remoteDevice.RunState.HasFlag(DeviceTopologyState.Missing))
                        {
                            IPort remotePort = this.FindRemotePort(device, port, remoteDevice, rp);
                            // A remote point that resolves back to the same port is not turned
                            // into a connection.
                            if (remotePort != null && remotePort != port)
                            {
                                // An external port counts only when its device is a group. For
                                // example, an external port on a non-group device drops the
                                // connection even if the other end qualifies.
                                bool portTakesPart = !port.IsExternalPort || (port.IsExternalPort && device.IsGroup); // exposed port of PN Group device
                                bool remotePortTakesPart = !remotePort.IsExternalPort || (remotePort.IsExternalPort && remoteDevice.IsGroup); // exposed port of PN Group device

                                // Ignore connection if the port is local and connected externally
                                if (portTakesPart && remotePortTakesPart)
                                {
                                    try
                                    {
                                        var conn = new Connection(device, remoteDevice, port, remotePort);
                                        tempConnections.Add(conn);
                                    }
                                    catch (ArgumentNullException)
                                    {
                                        // IGNORE connection if device/port are null
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return tempConnections;
        }

        /// <summary>
        /// Finds the remote port.
        /// </summary>
        /// <param name="device">The device to check for remote port</param>
        /// <param name="port">Local port</param>
        /// <param name="remoteDevice">The remote device</param>
        /// <param name="remotePoint">The remote point.</param>
        /// <returns>The remote port, or null if not found.</returns>
        private IPort FindRemotePort(IDevice device, IPort port, IDevice remoteDevice, RemotePoint remotePoint)
        {
            // Each fallback below runs only while no port has been found and the remote device is
            // non-null. The negated OR is just remotePort == null && remoteDevice != null.
            IPort remotePort = remoteDevice.GetPort(remotePoint.RemoteMAC, remotePoint.RemoteNameOfStation, remotePoint.RemotePortID, "x", port.ChassisId, port.NameOfStation);

            // Try an alternative method, if required
            if (!(remotePort != null || remoteDevice == null))
            {
                // The second attempt passes the MAC in dash form as the second argument.
                remotePort = remoteDevice.GetPort(remotePoint.RemoteMAC, remotePoint.RemoteMAC.Replace(":", "-"), remotePoint.RemotePortID, "x", port.ChassisId, port.NameOfStation);
            }

            if (!(remotePort != null || remoteDevice == null))
            {
                // The third attempt needs an exact chassis ID and port ID match.
                remotePort = remoteDevice.PortList.FirstOrDefault(p => p.ChassisId == remotePoint.RemoteMAC && p.PortID == remotePoint.RemotePortID);
            }

            if (!(remotePort != null || remoteDevice == null))
            {
                if (remoteDevice != null)
                {
                    // The port-ID-only match is tried only for devices with fewer than two
                    // interfaces, where a port ID cannot belong to another interface.
                    if (remoteDevice.Interfaces.Count < 2)
                    {
                        // Only loop back it's PortID
                        remotePort = remoteDevice.PortList.FirstOrDefault(p => p.PortID == remotePoint.RemotePortID);
                    }
                }
            }

            if (remotePort == null)
            {
                if (!string.IsNullOrEmpty(remotePoint.RemotePortID))
                {
                    // As a last resort, a placeholder port is added to the remote device with the
                    // local side's IDs and names. The remote device's port list grows as a side
                    // effect.
                    remotePort = remoteDevice.AddGhostPort(remotePoint.RemotePortID, device.ChassisId, port.PortID, port.NameOfStation, device.NameOfStation);
                }
            }

            return remotePort;
        }

        private void AddConnections()
        {
            // All four connection lists are emptied first, because CreateConnections() only
            // appends.
            this.ClearConnections();
            this.CreateConnections();
            this.Connections.AddRange(this.AddedConnections.Connections);
            this.RealConnections.AddRange(this.AddedConnections.Connections);
        }

        /// <summary>
        /// Appends to AddedConnections without clearing it, so callers must clear it first.
        /// </summary>
        internal void CreateConnections()
        {
            // Create a list of devices to also include DorroroPC
            List<IDevice> checkDevices = new List<IDevice>(this.DeviceCollection);
            if (this.DorroroPC != null)
            {
                checkDevices.Add(this.DorroroPC);
            }

            // The PC is included, while devices flagged Missing or duplicated are skipped. Port
            // lists are copied because CreateConnections can add placeholder ports.
            foreach (IDevice device in checkDevices.Where(d => !d.RunState.HasFlag(DeviceTopologyState.Missing)).ToList())
            {
                if (!device.IsDuplicated)
                {
                    foreach (IPort port in device.PortList.ToList())
                    {
                        var tempConnections = this.CreateConnections(device, port);
                        this.AddedConnections.AddRange(tempConnections);
                    }
                }
            }
        }

        /// <summary>
        /// Refresh this instance.
        /// </summary>
        public void Refresh()
        {
            lock (this.deviceCollectionSyncLock)
            {
                // AddedConnections is not cleared here. Only the AddConnections branch below
                // empties it before rebuilding.
                this.Connections.Clear();
                this.RealConnections.Clear();
            }

            this.UpdateDevices();
            if (!this.IsStep7)
            {
                this.InsertSwitches();
            }
            else
            {
                this.AddConnections();
            }
        }

        public void UpdateDevices()
        {
            // Iterates a snapshot copy of the collection.
            foreach (var device in this.DeviceCollection.ToList())
            {
                device.UpdateDeviceName();
            }
        }

        public void InsertSwitches()
        {
            // A new detector is created on each call, and it works directly on this topology.
            var unmanagedSwitchDetector = new UnmanagedSwitchDetector();

            unmanagedSwitchDetector.InsertSwitches(this);
        }

        internal void ClearConnections()
        {
            this.Connections.Clear();
            this.RealConnections.Clear();
            this.AddedConnections.Clear();
            // The switch connections held inside AddedConnections are emptied as well.
            this.AddedConnections.SwitchConnections.Clear();
        }

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            var handler = this.PropertyChanged;
            var pe = new PropertyChangedEventArgs(propertyName);
            if (handler != null)
            {
                handler(this, pe);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
