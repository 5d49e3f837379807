namespace Dorroro.Domain
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Xml.Serialization;

    using Dorroro.Domain.Base;
    using Dorroro.Domain.Utils;
    using Velteza.PlatformDependent.Collections.SerializableCollections;
    using Velteza.Scanner.Domain;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// Identity, addressing and state shared by devices and their PROFINET interfaces.
    /// </summary>
    [Serializable]
    public abstract class PnInterfaceBase : NotifyPropertyChanged, IPnInterfaceBase
    {
        /// <summary>
        /// Every string field starts empty and its setter turns null into empty, so readers never
        /// see null.
        /// </summary>
        private string deviceName = string.Empty;
        private string nameOfStation = string.Empty;
        private string chassisId = string.Empty;
        private string ipAddress = string.Empty;
        private string networkMask = string.Empty;
        private string gatewayIp = string.Empty;
        private string deviceType = string.Empty;
        private DeviceTopologyState runState;
        private DeviceRole role;
        private ScannerInterfaceState interfaceState;
        private IMData imRecord;

        protected PnInterfaceBase()
        {
            this.ArConnections = new SerializableCollection<ArConnection>();
            this.PnControllerRefIds = new List<int>();
            this.imRecord = new IMData();
            this.Type = string.Empty;
            this.Station = string.Empty;
            this.StationId = string.Empty;
            this.StationRefId = string.Empty;
            this.SubnetName = string.Empty;
            this.XId = string.Empty;
        }

        [Obsolete("Please use ARData object instead, it's here for historic reasons to be able parse old topology!")]
        public SerializableCollection<ArConnection> ArConnections { get; set; }

        public string DeviceName
        {
            get { return this.deviceName; }
            set { this.deviceName = value ?? string.Empty; this.OnPropertyChanged(); }
        }

        public string NameOfStation
        {
            get { return this.nameOfStation; }
            set { this.nameOfStation = value ?? string.Empty; this.OnPropertyChanged(); }
        }

        /// <summary>
        /// The MAC address of the device or interface.
        /// </summary>
        public string ChassisId
        {
            get { return this.chassisId; }
            // MAC is an alias of ChassisId, so a change raises both names.
            set { this.chassisId = value ?? string.Empty; this.OnPropertyChanged(); this.OnPropertyChanged(nameof(this.MAC)); }
        }

        /// <summary>
        /// The alias is not serialized, so the value is written once, under ChassisId. IpAddress,
        /// GatewayIp and ImRecord below follow the same pattern.
        /// </summary>
        [XmlIgnore]
        public string MAC
        {
            get { return this.ChassisId; }
            set { this.ChassisId = value; }
        }

        public string IPAddress
        {
            get { return this.ipAddress; }
            set { this.ipAddress = value ?? string.Empty; this.OnPropertyChanged(); this.OnPropertyChanged(nameof(this.IpAddress)); }
        }

        [XmlIgnore]
        public string IpAddress
        {
            get { return this.IPAddress; }
            set { this.IPAddress = value; }
        }

        /// <summary>
        /// Held as a dotted string.
        /// </summary>
        public string NetworkMask
        {
            get { return this.networkMask; }
            set { this.networkMask = value ?? string.Empty; this.OnPropertyChanged(); }
        }

        public string GatewayIP
        {
            get { return this.gatewayIp; }
            set { this.gatewayIp = value ?? string.Empty; this.OnPropertyChanged(); this.OnPropertyChanged(nameof(this.GatewayIp)); }
        }

        [XmlIgnore]
        public string GatewayIp
        {
            get { return this.GatewayIP; }
            set { this.GatewayIP = value; }
        }

        public string DeviceType
        {
            get { return this.deviceType; }
            set { this.deviceType = value ?? string.Empty; this.OnPropertyChanged(); }
        }

        public DeviceRole Role
        {
            get { return this.role; }
            set { this.role = value; this.OnPropertyChanged(); }
        }

        public DeviceTopologyState RunState
        {
            get { return this.runState; }
            set { this.runState = value; this.OnPropertyChanged(); }
        }

        public ScannerInterfaceState InterfaceState
        {
            get { return this.interfaceState; }
            set { this.interfaceState = value; this.OnPropertyChanged(); }
        }

        public bool IsLocal { get; set; }

        public string Type { get; set; }

        public int DeviceNo { get; set; }

        public int DeviceTypeRefId { get; set; }

        public int DeviceID { get; set; }

        public int ManufacturerID { get; set; }

        [XmlIgnore]
        public bool IsOnline { get; set; }

        [XmlIgnore]
        public string ReadableNameOfStation => DeviceNameConverter.GetOriginalDeviceName(this.NameOfStation);

        public IMData IMRecord
        {
            get { return this.imRecord; }
            set { this.imRecord = value; this.OnPropertyChanged(); }
        }

        [XmlIgnore]
        public IMData ImRecord
        {
            get { return this.IMRecord; }
            set { this.IMRecord = value; }
        }

        [XmlIgnore]
        public IScannerImData ImData
        {
            get { return this.IMRecord; }
            // An IScannerImData that is not an IMData is stored as null.
            set { this.IMRecord = value as IMData; }
        }

        /// <summary>
        /// One device can reference several controllers.
        /// </summary>
        public List<int> PnControllerRefIds { get; set; }

        IList<int> IPnInterfaceBase.PnControllerRefIds
        {
            get { return this.PnControllerRefIds; }
            // The list is copied, so later changes to the caller's list do not reach this one.
            // Null becomes an empty list.
            set { this.PnControllerRefIds = value?.ToList() ?? new List<int>(); }
        }

        public string StationId { get; set; }

        public string StationRefId { get; set; }

        public int SubnetRefId { get; set; }

        public string Station { get; set; }

        public string SubnetName { get; set; }

        public string XId { get; set; }

        /// <summary>
        /// This is a snapshot: ports added later do not appear in an enumerable already taken.
        /// </summary>
        [XmlIgnore]
        public IEnumerable<IScannerPort> ScannerPorts => this.Ports.Cast<IScannerPort>().ToList();

        /// <summary>
        /// Talking over IP needs a usable address that no other device claims and a device that
        /// is not missing.
        /// </summary>
        [XmlIgnore]
        public bool IsCommunicationPossible
        {
            get
            {
                // System.Net.IPAddress is spelled out because IPAddress on its own names the
                // string property inside this class.
                IPAddress address;
                return System.Net.IPAddress.TryParse(this.IPAddress, out address)
                    && !address.Equals(System.Net.IPAddress.Any)
                    && !this.RunState.HasFlag(DeviceTopologyState.Missing)
                    && !this.InterfaceState.HasFlag(ScannerInterfaceState.HasIpConflict);
            }
        }

        /// <summary>
        /// The ports that belong to this device or interface.
        /// </summary>
        protected abstract IEnumerable<IPort> Ports { get; }

        public abstract void AddPort(IScannerPort port);

        /// <summary>
        /// True when one of the allowed properties holds the expression, ignoring case.
        /// </summary>
        public bool Search(string expression, IList<string> allowedProperties)
        {
            // An empty expression would be found in every value, so it matches nothing instead.
            if (string.IsNullOrEmpty(expression) || allowedProperties == null)
            {
                return false;
            }

            foreach (var name in allowedProperties)
            {
                // Names are looked up on the runtime type, and unknown names and null values are
                // skipped. Values are compared as their ToString text, so an enum matches by its
                // name and an int by its digits.
                var property = this.GetType().GetProperty(name);
                var value = property?.GetValue(this, null);
                if (value != null && CultureInfo.InvariantCulture.CompareInfo.IndexOf(value.ToString(), expression, CompareOptions.IgnoreCase) >= 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when the given MAC, in any case and with colons or dashes, is this one's.
        /// </summary>
        public virtual bool HasMac(string mac)
        {
            // An empty mac never matches; otherwise an interface without a ChassisId would match
            // it.
            return !string.IsNullOrEmpty(mac) && string.Equals(NormalizeMac(this.ChassisId), NormalizeMac(mac), StringComparison.Ordinal);
        }

        protected static string NormalizeMac(string mac)
        {
            // Example: "0A-1B" and "0a:1b" both become "0a:1b". Other separators, such as dots,
            // stay as they are.
            return (mac ?? string.Empty).Replace('-', ':').ToLower(CultureInfo.InvariantCulture);
        }
    }
}
