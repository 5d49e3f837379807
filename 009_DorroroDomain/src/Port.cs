namespace Dorroro.Domain
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;

    using Dorroro.Domain.Base;
    using Dorroro.Domain.Utils;
    using Velteza.Scanner.Domain;
    using Velteza.Scanner.Domain.Interfaces;
    using Velteza.Services.SerializableCollections;

    /// <summary>
    /// A port of a device with its neighbours, link state and statistics.
    /// </summary>
    [Serializable]
    public class Port : NotifyPropertyChanged, IPort
    {
        /// <summary>
        /// Every string field starts empty and its setter turns null into empty.
        /// </summary>
        private string portId = string.Empty;
        private string portDesc = string.Empty;
        private string nameOfStation = string.Empty;
        private string chassisId = string.Empty;
        private string remotePortId = string.Empty;
        private string remoteNameOfStation = string.Empty;
        private string remoteMac = string.Empty;
        private MauTypeState mauType;
        private PortState operStatus;
        private ScannerPortState scannerPortState;

        public Port()
        {
            // Starts empty, because the remote point members below enumerate it directly.
            this.RemotePoints = new SerializableDictionary<int, RemotePoint>();
            this.DisplayNumber = string.Empty;
            this.Ssid = string.Empty;
            this.NameOfConnectedSwitch = string.Empty;
        }

        public int PortGlobalIndex { get; set; }

        public int PortIdSubtype { get; set; }

        public int PortIfIndex { get; set; }

        public string PortDesc
        {
            get { return this.portDesc; }
            set { this.portDesc = value ?? string.Empty; this.OnPropertyChanged(); }
        }

        public string PortID
        {
            get { return this.portId; }
            set { this.portId = value ?? string.Empty; this.OnPropertyChanged(); }
        }

        public string NameOfStation
        {
            get { return this.nameOfStation; }
            set { this.nameOfStation = value ?? string.Empty; this.OnPropertyChanged(); }
        }

        public string ChassisId
        {
            get { return this.chassisId; }
            set { this.chassisId = value ?? string.Empty; this.OnPropertyChanged(); }
        }

        [XmlIgnore]
        public string MAC
        {
            get { return this.ChassisId; }
            set { this.ChassisId = value; }
        }

        public string RemotePortID
        {
            get { return this.remotePortId; }
            set { this.remotePortId = value ?? string.Empty; this.OnPropertyChanged(); }
        }

        /// <summary>
        /// A change is what makes the topology look for this port's connections again.
        /// </summary>
        public string RemoteNameOfStation
        {
            get
            {
                return this.remoteNameOfStation;
            }

            set
            {
                var newValue = value ?? string.Empty;
                // Notifies only on a real change, since each notification makes the topology
                // search for connections again.
                if (this.remoteNameOfStation != newValue)
                {
                    this.remoteNameOfStation = newValue;
                    this.OnPropertyChanged();
                }
            }
        }

        public string RemoteMAC
        {
            get { return this.remoteMac; }
            set { this.remoteMac = value ?? string.Empty; this.OnPropertyChanged(); }
        }

        public string DisplayNumber { get; set; }

        public double NetworkLoadIn { get; set; }

        public double NetworkLoadOut { get; set; }

        public double PowerBudget { get; set; }

        /// <summary>
        /// Only fibre-optic ports report a power budget.
        /// </summary>
        [XmlIgnore]
        public bool HasPowerBudget => this.PowerBudget > 0 && MauTypeConverter.IsMauTypeFiberOptic(this.MauType);

        public int RemChassisIdSubtype { get; set; }

        public int CableDelay { get; set; }

        public int SwitchGroup { get; set; }

        /// <summary>
        /// A port has a neighbour when a remote point names one.
        /// </summary>
        [XmlIgnore]
        public bool HasNeighbor => this.RemotePoints.Values.Any(r => r != null && (r.RemoteMAC.Length != 0 || r.RemoteNameOfStation.Length != 0));

        public bool IsWireless { get; set; }

        public string Ssid { get; set; }

        public SerializableDictionary<int, RemotePoint> RemotePoints { get; set; }

        public MauTypeState MauType
        {
            get { return this.mauType; }
            // MauTypeString and MauTypeMedium are derived from MauType, so all three are raised.
            set { this.mauType = value; this.OnPropertyChanged(); this.OnPropertyChanged(nameof(this.MauTypeString)); this.OnPropertyChanged(nameof(this.MauTypeMedium)); }
        }

        [XmlIgnore]
        public string MauTypeString => MauTypeConverter.ConvertMauTypeToString(this.MauType);

        [XmlIgnore]
        public string MauTypeMedium => MauTypeConverter.ConvertMauTypeToMediumType(this.MauType);

        public PortState OperStatus
        {
            get { return this.operStatus; }
            set { this.operStatus = value; this.OnPropertyChanged(); }
        }

        public bool IsGhostPort { get; set; }

        public bool IsConnectedToSwitch { get; set; }

        public string NameOfConnectedSwitch { get; set; }

        public bool IsSwitchPort { get; set; }

        public bool IsExternalPort { get; set; }

        public uint SlotNumber { get; set; }

        public uint SubslotNumber { get; set; }

        public PortStatistic PortStatistic { get; set; }

        public uint RxPortErrorsFrames { get; set; }

        /// <summary>
        /// Not serialized. The setter maps the value onto OperStatus, which is serialized.
        /// </summary>
        [XmlIgnore]
        public ScannerPortState ScannerPortState
        {
            get
            {
                return this.scannerPortState;
            }

            set
            {
                this.scannerPortState = value;
                // Any state other than active or inactive leaves OperStatus unchanged.
                if (value == ScannerPortState.PORTSTATE_ACTIVE)
                {
                    this.OperStatus = PortState.Up;
                }
                else if (value == ScannerPortState.PORTSTATE_INACTIVE)
                {
                    this.OperStatus = PortState.Down;
                }
            }
        }

        [XmlIgnore]
        public IEnumerable<IScannerRemotePoint> ScannerRemotePoints => this.RemotePoints.Values.Cast<IScannerRemotePoint>().ToList();

        ushort IScannerPort.SlotNumber
        {
            // The cast keeps only the low 16 bits, so a SlotNumber of 65536 reads as 0 through
            // IScannerPort. The same holds for SubslotNumber.
            get { return (ushort)this.SlotNumber; }
            set { this.SlotNumber = value; }
        }

        ushort IScannerPort.SubslotNumber
        {
            get { return (ushort)this.SubslotNumber; }
            set { this.SubslotNumber = value; }
        }

        ScannerMauTypeState IScannerPort.MauType
        {
            // The value is converted through int, so MauTypeState and ScannerMauTypeState must
            // give each MAU type the same number.
            get { return (ScannerMauTypeState)(int)this.MauType; }
            set { this.MauType = (MauTypeState)(int)value; }
        }

        /// <summary>
        /// Adds the neighbour under the next free index.
        /// </summary>
        public void AddRemotePoint(IScannerRemotePoint remotePoint)
        {
            var point = remotePoint as RemotePoint;
            // RemotePoint does not override Equals, so Contains compares references. The same
            // instance is added once, but an equal-looking copy is added again. Points that are
            // not RemotePoint are dropped.
            if (point != null && !this.RemotePoints.Values.Contains(point))
            {
                // Keys are never reused: with keys {0, 2} the next key is 3. An empty dictionary
                // starts at 0.
                var index = this.RemotePoints.Count == 0 ? 0 : this.RemotePoints.Keys.Max() + 1;
                this.RemotePoints[index] = point;
            }
        }

        public void RemoveRemotePoint(IScannerRemotePoint remotePoint)
        {
            // The keys are collected with ToList first, because removing from a dictionary while
            // enumerating it throws. Matching is by reference.
            foreach (var key in this.RemotePoints.Where(p => p.Value == remotePoint).Select(p => p.Key).ToList())
            {
                this.RemotePoints.Remove(key);
            }
        }

        public void ClearRemotePoints()
        {
            this.RemotePoints.Clear();
        }

        /// <summary>
        /// Takes the neighbour fields of the port over from its first remote point, or clears them
        /// when there is none.
        /// </summary>
        public void UpdateRemoteData()
        {
            // The lowest key wins and null entries are skipped, so the earliest added point still
            // present decides.
            var first = this.RemotePoints.OrderBy(p => p.Key).Select(p => p.Value).FirstOrDefault(p => p != null);
            this.RemoteMAC = first?.RemoteMAC ?? string.Empty;
            this.RemotePortID = first?.RemotePortID ?? string.Empty;
            this.RemChassisIdSubtype = first?.RemChassisIdSubtype ?? 0;
            // This is set last so that handlers of its change notification see the other remote
            // fields already updated.
            this.RemoteNameOfStation = first?.RemoteNameOfStation ?? string.Empty;
        }

        public void AddPortStatistic(IScannerPortStatistic portStatistic)
        {
            // A statistic that is not a PortStatistic leaves PortStatistic null.
            this.PortStatistic = portStatistic as PortStatistic;
        }

        /// <summary>
        /// Forgets every neighbour of the port.
        /// </summary>
        public void ResetConnections()
        {
            // Clearing first makes UpdateRemoteData empty the port's remote fields.
            this.ClearRemotePoints();
            this.UpdateRemoteData();
            this.IsConnectedToSwitch = false;
            this.NameOfConnectedSwitch = string.Empty;
        }
    }
}
