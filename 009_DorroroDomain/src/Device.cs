namespace Dorroro.Domain
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;

    using Dorroro.Domain.Events;
    using Dorroro.Domain.Utils;
    using Dorroro.Domain.ProfiEnergy;
    using Velteza.PlatformDependent.Collections.SerializableCollections;
    using Velteza.Scanner.Domain;
    using Velteza.Scanner.Domain.Interfaces;
    using Velteza.Services.Xml;

    /// <summary>
    /// A scanned device with its interfaces, ports, modules and read data, and the state the
    /// views show.
    /// </summary>
    [Serializable]
    public class Device : PnInterfaceBase, IDevice
    {
        private SerializableCollection<IPnInterface> interfaces;
        private SerializableCollection<DiagnosticEntry> diagnosticEntries;
        private bool isChecked;
        private bool isIndicated;
        private bool isIpIndicated;
        private bool isGsdmlAvailable;
        private bool isGsdmlUpdated;
        private double x;
        private double y;

        [NonSerialized]
        private IScannerDeviceControl deviceControl;

        public Device()
        {
            this.Modules = new SerializableCollection<IModule>();
            this.VirtualModules = new SerializableCollection<IModule>();
            this.interfaces = new SerializableCollection<IPnInterface>();
            this.diagnosticEntries = new SerializableCollection<DiagnosticEntry>();
            this.ApiEntries = new SerializableCollection<ApiEntry>();
            this.Components = new SerializableCollection<Component>();
            this.ArData = new ArData();
            this.WirelessData = new WirelessData();
            this.AmInfo = new AmInfo();
            this.ProfiEnergyData = new ProfiEnergyData();
            this.ManufacturerName = string.Empty;
            this.DeviceImage = string.Empty;
            this.InterfacesName = string.Empty;
            this.RoutingGatewayMac = string.Empty;
            this.Station = string.Empty;
            this.InterfaceRole = ScannerInterfaceRole.Device;
        }

        /// <summary>
        /// A device of a network plan: its role stays Other until its description gives one.
        /// </summary>
        public Device(bool isPlanned)
            : this()
        {
            if (isPlanned)
            {
                this.Role = DeviceRole.Other;
            }
        }

        /// <summary>
        /// Raised when a port's neighbours change.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<PortConnectionChangedEventArgs> PortConnectionsUpdate;

        /// <summary>
        /// The ports of the device's interfaces.
        /// </summary>
        [XmlIgnore]
        public IEnumerable<IPort> PortList => this.Interfaces.SelectMany(i => i.PortList).Distinct().ToList();

        /// <summary>
        /// Ports listed under the device in older snapshots; read into the first interface,
        /// written empty (the interfaces hold the ports).
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlElement("Ports")]
        public SerializableCollection<IPort> DevicePorts
        {
            get
            {
                return new SerializableCollection<IPort>();
            }

            set
            {
                foreach (var port in value ?? new SerializableCollection<IPort>())
                {
                    this.AddPort(port);
                }
            }
        }

        public SerializableCollection<IModule> Modules { get; set; }

        public SerializableCollection<IModule> VirtualModules { get; set; }

        public SerializableCollection<IPnInterface> Interfaces
        {
            get
            {
                return this.interfaces;
            }

            set
            {
                this.interfaces = new SerializableCollection<IPnInterface>();
                foreach (var pnInterface in value ?? new SerializableCollection<IPnInterface>())
                {
                    this.AddInterface(pnInterface);
                }

                this.OnPropertyChanged();
            }
        }

        public SerializableCollection<DiagnosticEntry> DiagnosticEntries
        {
            get { return this.diagnosticEntries; }
            set { this.diagnosticEntries = value ?? new SerializableCollection<DiagnosticEntry>(); this.OnPropertyChanged(); }
        }

        public SerializableCollection<ApiEntry> ApiEntries { get; set; }

        public SerializableCollection<Component> Components { get; set; }

        public string ManufacturerName { get; set; }

        public string DeviceImage { get; set; }

        public bool UseDeviceImage { get; set; }

        /// <summary>
        /// While set, UpdateDeviceName keeps the current name.
        /// </summary>
        public bool BlockNameUpdates { get; set; }

        public bool IsUsingInterfacesName { get; set; }

        /// <summary>
        /// The most error frames a port of the device received, as text.
        /// </summary>
        [XmlIgnore]
        public string MaxErrorFrames
        {
            get
            {
                var counts = this.PortList.Where(p => p.PortStatistic != null).Select(p => p.PortStatistic.InErrorFrames).ToList();
                return counts.Any() ? counts.Max().ToString() : string.Empty;
            }
        }

        [XmlIgnore]
        public string DeviceIDString => $"0x{this.DeviceID:X4}";

        /// <summary>
        /// Position of the station in an imported STEP 7 project.
        /// </summary>
        public string StationPos { get; set; }

        [XmlIgnore]
        public string ManufacturerIDString => $"0x{this.ManufacturerID:X4}";

        public int Counter { get; set; }

        public ArData ArData { get; set; }

        public WirelessData WirelessData { get; set; }

        public ProfiEnergyData ProfiEnergyData { get; set; }

        public ImRecordConfiguration ImRecordConfiguration { get; set; }

        public AmInfo AmInfo { get; set; }

        public bool IsChecked
        {
            get { return this.isChecked; }
            set { this.isChecked = value; this.OnPropertyChanged(); }
        }

        /// <summary>
        /// IO checks need the device's GSDML and an IP connection.
        /// </summary>
        [XmlIgnore]
        public bool IsIOCheckAvailable => this.IsGSDMLAvailable && this.IsCommunicationPossible;

        public bool IsTransferConfigurationPossible { get; set; }

        public bool IsGSDMLAvailable
        {
            get { return this.isGsdmlAvailable; }
            set { this.isGsdmlAvailable = value; this.OnPropertyChanged(); this.OnPropertyChanged(nameof(this.IsIOCheckAvailable)); }
        }

        public bool IsMFDevice { get; set; }

        public bool IsGSDMLUpdated
        {
            get { return this.isGsdmlUpdated; }
            set { this.isGsdmlUpdated = value; this.OnPropertyChanged(); }
        }

        public bool IODataLoaded { get; set; }

        public bool IsIndicated
        {
            get { return this.isIndicated; }
            set { this.isIndicated = value; this.OnPropertyChanged(); }
        }

        public bool IsIpIndicated
        {
            get { return this.isIpIndicated; }
            set { this.isIpIndicated = value; this.OnPropertyChanged(); }
        }

        public bool IsMerged { get; set; }

        public bool IsDuplicated { get; set; }

        public double X
        {
            get { return this.x; }
            set { this.x = value; this.OnPropertyChanged(); }
        }

        public double Y
        {
            get { return this.y; }
            set { this.y = value; this.OnPropertyChanged(); }
        }

        public bool IsGroup { get; set; }

        public int ConnectedInterfaces { get; set; }

        public string InterfacesName { get; set; }

        public ScannerInterfaceRole InterfaceRole { get; set; }

        public bool IsSnmpAvailable { get; set; } = true;

        public bool IsIpForwardingActive { get; set; }

        [XmlIgnore]
        public bool IsDcpEditable => string.IsNullOrEmpty(this.RoutingGatewayMac) || this.HasMac(this.RoutingGatewayMac);

        public string RoutingGatewayName { get; set; }

        [XmlIgnore]
        public string ReadableRoutingGatewayName => DeviceNameConverter.GetOriginalDeviceName(this.RoutingGatewayName);

        [XmlIgnore]
        public bool IsOmsReadWriteProtected { get; set; }

        [XmlIgnore]
        public bool IsOmsWriteProtected { get; set; }

        /// <summary>
        /// The MAC that frames to the device go to: its own unless a router forwards to it.
        /// </summary>
        public string RoutingGatewayMac
        {
            get { return string.IsNullOrEmpty(this.routingGatewayMac) ? this.ChassisId : this.routingGatewayMac; }
            set { this.routingGatewayMac = value; }
        }

        private string routingGatewayMac;

        [XmlIgnore]
        public IEnumerable<IScannerInterface> ScannerInterfaces => this.Interfaces.Cast<IScannerInterface>().ToList();

        [XmlIgnore]
        public IEnumerable<IScannerModule> ScannerModules => this.Modules.Cast<IScannerModule>().ToList();

        [XmlIgnore]
        public IEnumerable<IScannerApiEntry> ScannerApiEntries => this.ApiEntries.Cast<IScannerApiEntry>().ToList();

        [XmlIgnore]
        public IEnumerable<IScannerDiagnosticEntry> ScannerDiagnosticEntries => this.DiagnosticEntries.Cast<IScannerDiagnosticEntry>().ToList();

        [XmlIgnore]
        public IScannerImRecordConfiguration ScannerImRecordConfiguration
        {
            get { return this.ImRecordConfiguration; }
            set { this.ImRecordConfiguration = value as ImRecordConfiguration; }
        }

        [XmlIgnore]
        public IScannerWirelessData ScannerWirelessData
        {
            get { return this.WirelessData; }
            set { this.WirelessData = value as WirelessData; }
        }

        [XmlIgnore]
        public IScannerAmInfo ScannerAmInfo
        {
            get { return this.AmInfo; }
            set { this.AmInfo = value as AmInfo; }
        }

        [XmlIgnore]
        public IScannerProfiEnergyData ProfiEnergy
        {
            get { return this.ProfiEnergyData; }
            set { this.ProfiEnergyData = value as ProfiEnergyData; }
        }

        /// <summary>
        /// The device operations the scanner offers for this device.
        /// </summary>
        [XmlIgnore]
        public IScannerDeviceControl DeviceControl => this.deviceControl;

        IScannerArData IScannerDevice.ArData
        {
            get { return this.ArData; }
            set { this.ArData = value as ArData; }
        }

        protected override IEnumerable<IPort> Ports => this.PortList;

        public bool ContainsPort(IPort port)
        {
            return port != null && this.PortList.Contains(port);
        }

        /// <summary>
        /// Also true for the MAC of one of the device's interfaces.
        /// </summary>
        public override bool HasMac(string mac)
        {
            return base.HasMac(mac) || this.Interfaces.Any(i => !string.IsNullOrEmpty(mac) && NormalizeMac(i.ChassisId) == NormalizeMac(mac));
        }

        public IPort GetPortByGlobalIndex(int portGlobalIndex)
        {
            return this.PortList.FirstOrDefault(p => p.PortGlobalIndex == portGlobalIndex);
        }

        IScannerPort IScannerDevice.GetPortByGlobalIndex(int portGlobalIndex)
        {
            return this.GetPortByGlobalIndex(portGlobalIndex);
        }

        /// <summary>
        /// The port with the given ID; the description decides between several.
        /// </summary>
        public IPort GetPortById(string portDesc, string portId)
        {
            var ports = this.PortList.Where(p => string.Equals(p.PortID, portId, StringComparison.OrdinalIgnoreCase)).ToList();
            return ports.FirstOrDefault(p => p.PortDesc == portDesc) ?? ports.FirstOrDefault();
        }

        /// <summary>
        /// The port named by port ID or description whose device or port has the given MAC or
        /// station name; of several, the one whose neighbour is the given remote.
        /// </summary>
        public IPort GetPort(string mac, string nameOfStation, string portId, string portDesc, string remoteMac, string remoteNameOfStation)
        {
            var candidates = this.PortList.Where(p => string.Equals(p.PortID, portId, StringComparison.OrdinalIgnoreCase)
                                                      || (!string.IsNullOrEmpty(portDesc) && p.PortDesc == portDesc)).ToList();
            candidates = candidates.Where(p => (!string.IsNullOrEmpty(mac) && (NormalizeMac(p.ChassisId) == NormalizeMac(mac) || this.HasMac(mac)))
                                               || (!string.IsNullOrEmpty(nameOfStation) && (string.Equals(p.NameOfStation, nameOfStation, StringComparison.OrdinalIgnoreCase)
                                                   || string.Equals(this.NameOfStation, nameOfStation, StringComparison.OrdinalIgnoreCase)))).ToList();
            if (candidates.Count > 1)
            {
                var backLinked = candidates.FirstOrDefault(p => p.RemotePoints.Values.Any(r => r != null
                    && ((!string.IsNullOrEmpty(remoteMac) && NormalizeMac(r.RemoteMAC) == NormalizeMac(remoteMac))
                        || (!string.IsNullOrEmpty(remoteNameOfStation) && string.Equals(r.RemoteNameOfStation, remoteNameOfStation, StringComparison.OrdinalIgnoreCase)))));
                if (backLinked != null)
                {
                    return backLinked;
                }
            }

            return candidates.FirstOrDefault();
        }

        /// <summary>
        /// The device's port that stands for the given port: same port ID and MAC.
        /// </summary>
        public IScannerPort GetPort(IScannerPort port)
        {
            if (port == null)
            {
                return null;
            }

            return this.PortList.FirstOrDefault(p => p == port)
                ?? this.PortList.FirstOrDefault(p => string.Equals(p.PortID, port.PortID, StringComparison.OrdinalIgnoreCase) && NormalizeMac(p.ChassisId) == NormalizeMac(port.ChassisId))
                ?? this.PortList.FirstOrDefault(p => string.Equals(p.PortID, port.PortID, StringComparison.OrdinalIgnoreCase));
        }

        public IPort GetPortByRemoteMac(string mac)
        {
            return this.PortList.FirstOrDefault(p => p.RemoteMAC == mac || p.RemotePoints.Values.Any(r => r != null && r.RemoteMAC == mac));
        }

        /// <summary>
        /// The name shown for the device: the station name, or the names of its interfaces when
        /// it is shown by them. Blocked updates keep the name.
        /// </summary>
        public void UpdateDeviceName()
        {
            if (this.BlockNameUpdates)
            {
                return;
            }

            this.RefreshInterfaces();
            if (this.IsUsingInterfacesName && !string.IsNullOrEmpty(this.InterfacesName))
            {
                this.DeviceName = this.InterfacesName;
            }
            else if (!string.IsNullOrEmpty(this.NameOfStation))
            {
                this.DeviceName = this.NameOfStation;
            }
            else if (string.IsNullOrEmpty(this.DeviceName))
            {
                this.DeviceName = !string.IsNullOrEmpty(this.IPAddress) ? this.IPAddress : this.ChassisId;
            }
        }

        /// <summary>
        /// Takes the IP suite over from the first interface that has an IP address.
        /// </summary>
        public void UpdateIpSuite()
        {
            var pnInterface = this.Interfaces.FirstOrDefault(i => !string.IsNullOrEmpty(i.IPAddress));
            if (pnInterface != null)
            {
                this.IPAddress = pnInterface.IPAddress;
                this.NetworkMask = pnInterface.NetworkMask;
                this.GatewayIP = pnInterface.GatewayIP;
            }
        }

        public override void AddPort(IScannerPort port)
        {
            var domainPort = port as IPort;
            if (domainPort == null || this.ContainsPort(domainPort))
            {
                return;
            }

            if (!this.Interfaces.Any())
            {
                this.AddInterface(new PnInterface());
            }

            this.Interfaces.First().PortList.Add(domainPort);
            domainPort.PropertyChanged += this.Port_PropertyChanged;
            this.OnPropertyChanged(nameof(this.PortList));
        }

        public void AddPorts(IList<IPort> addedPorts)
        {
            foreach (var port in addedPorts ?? new List<IPort>())
            {
                this.AddPort(port);
            }
        }

        public void RemovePort(IPort removedPort)
        {
            if (removedPort == null)
            {
                return;
            }

            removedPort.PropertyChanged -= this.Port_PropertyChanged;
            var removed = false;
            foreach (var pnInterface in this.Interfaces)
            {
                removed |= pnInterface.PortList.Remove(removedPort);
            }

            if (removed)
            {
                this.OnPropertyChanged(nameof(this.PortList));
            }
        }

        void IScannerDevice.RemovePort(IScannerPort port)
        {
            this.RemovePort(port as IPort);
        }

        public void RemovePorts(IList<IPort> removedPorts)
        {
            foreach (var port in (removedPorts ?? new List<IPort>()).ToList())
            {
                this.RemovePort(port);
            }
        }

        public void ChangePorts(IList<IScannerPort> removedPorts, IList<IScannerPort> addedPorts)
        {
            this.RemovePorts((removedPorts ?? new List<IScannerPort>()).OfType<IPort>().ToList());
            this.AddPorts((addedPorts ?? new List<IScannerPort>()).OfType<IPort>().ToList());
        }

        public void AddInterface(IPnInterface pnInterface)
        {
            if (pnInterface == null || this.interfaces.Contains(pnInterface))
            {
                return;
            }

            this.interfaces.Add(pnInterface);
            foreach (var port in pnInterface.PortList)
            {
                port.PropertyChanged += this.Port_PropertyChanged;
            }

            pnInterface.AddPortChangedHandler();
            this.OnPropertyChanged(nameof(this.PortList));
        }

        /// <summary>
        /// Counts the connected interfaces and joins their station names.
        /// </summary>
        public void RefreshInterfaces()
        {
            this.ConnectedInterfaces = this.Interfaces.Count(i => i.IsConnected);
            this.InterfacesName = string.Join(", ", this.Interfaces.Select(i => i.NameOfStation).Where(n => !string.IsNullOrEmpty(n)).Distinct());
        }

        public void AddModule(IScannerModule module)
        {
            var domainModule = module as IModule;
            if (domainModule != null && !this.Modules.Contains(domainModule))
            {
                this.Modules.Add(domainModule);
            }
        }

        public void RemoveModule(IScannerModule module)
        {
            var domainModule = module as IModule;
            if (domainModule != null)
            {
                this.Modules.Remove(domainModule);
            }
        }

        public void ClearModules()
        {
            this.Modules.Clear();
        }

        public void AddApiEntry(IScannerApiEntry apiEntry)
        {
            var entry = apiEntry as ApiEntry;
            if (entry != null && !this.ApiEntries.Any(a => a.Api == entry.Api))
            {
                this.ApiEntries.Add(entry);
            }
        }

        public void AddDiagnosticEntry(IScannerDiagnosticEntry entry)
        {
            var diagnosticEntry = entry as DiagnosticEntry;
            if (diagnosticEntry != null && !this.DiagnosticEntries.Contains(diagnosticEntry))
            {
                this.DiagnosticEntries.Add(diagnosticEntry);
            }
        }

        public void RemoveDiagnosticEntry(IScannerDiagnosticEntry entry)
        {
            var diagnosticEntry = entry as DiagnosticEntry;
            if (diagnosticEntry != null)
            {
                this.DiagnosticEntries.Remove(diagnosticEntry);
            }
        }

        public void NotifyDiagnosticEntries()
        {
            this.OnPropertyChanged(nameof(this.DiagnosticEntries));
        }

        public void SetControlInterface(IScannerDeviceControl control)
        {
            this.deviceControl = control;
        }

        /// <summary>
        /// Makes the device addressed through the given interface: its MAC, station name and IP
        /// settings become the device's.
        /// </summary>
        public void SetControlToPnInterface(IScannerInterface pnInterface)
        {
            if (pnInterface == null)
            {
                return;
            }

            this.ChassisId = pnInterface.ChassisId;
            this.NameOfStation = pnInterface.NameOfStation;
            this.IPAddress = pnInterface.IpAddress;
            this.NetworkMask = pnInterface.NetworkMask;
            this.GatewayIP = pnInterface.GatewayIp;
        }

        /// <summary>
        /// Writes the device's modules with their parameters to a file.
        /// </summary>
        public void SaveModuleParameters(string path)
        {
            using (var writer = new StreamWriter(path))
            {
                XmlService.CreateInstanceOfXmlSerializer(typeof(SerializableCollection<IModule>)).Serialize(writer, this.Modules);
            }
        }

        public SerializableCollection<IModule> LoadModuleParameters(string path)
        {
            return this.ParseModuleParameters(File.ReadAllText(path));
        }

        public SerializableCollection<IModule> ParseModuleParameters(string rawContent)
        {
            using (var reader = new StringReader(rawContent))
            {
                return (SerializableCollection<IModule>)XmlService.CreateInstanceOfXmlSerializer(typeof(SerializableCollection<IModule>)).Deserialize(reader);
            }
        }

        /// <summary>
        /// A copy made through the XML form, so it shares nothing with this device.
        /// </summary>
        public IDevice Clone()
        {
            var serializer = XmlService.CreateInstanceOfXmlSerializer(typeof(Device));
            using (var stream = new MemoryStream())
            {
                serializer.Serialize(stream, this);
                stream.Position = 0;
                return (Device)serializer.Deserialize(stream);
            }
        }

        public void ResetConnections()
        {
            foreach (var port in this.PortList)
            {
                port.ResetConnections();
            }
        }

        /// <summary>
        /// Adds a placeholder port for a neighbour that names a port of this device which the
        /// device itself did not report.
        /// </summary>
        public IPort AddGhostPort(string portId, string remMac, string remPortId, string remPortNos, string remNos)
        {
            var ghost = new Port
            {
                PortID = portId,
                ChassisId = this.ChassisId,
                NameOfStation = this.NameOfStation,
                PortGlobalIndex = this.PortList.Count(),
                IsGhostPort = true
            };

            var remotePoint = new RemotePoint
            {
                RemoteMAC = remMac,
                RemotePortID = remPortId,
                RemoteNameOfStation = string.IsNullOrEmpty(remPortNos) ? remNos : remPortNos,
                RemChassisIdSubtype = (int)PortChassisIdSubtype.MacAddress
            };

            ghost.AddRemotePoint(remotePoint);
            ghost.UpdateRemoteData();
            this.AddPort(ghost);
            return ghost;
        }

        private void Port_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IPort.RemoteNameOfStation))
            {
                var port = sender as Port;
                if (port != null)
                {
                    this.PortConnectionsUpdate?.Invoke(this, new PortConnectionChangedEventArgs(port));
                }
            }
        }
    }
}
