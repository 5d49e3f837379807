using System.Collections.Generic;
using System.Linq;
using Dorroro.Domain;
using Dorroro.TopologyControl.Enums;
using Velteza.Common.ViewModels;

namespace Dorroro.TopologyControl.DeviceEncapsulations
{
    /// <summary>
    /// Wraps one device for the topology view: its ports as <see cref="PortData"/> and the
    /// configuration, comparison and highlight state the views show.
    /// </summary>
    public class DeviceData : ViewModelBase
    {
        private IDevice device;
        private IDevice comparisonDevice;
        private IDevice onlineDevice;
        private IDevice configuredDevice;
        private bool isOnline;
        private bool isArDomain;
        private ComparisonDeviceEnum comparisonState;
        private DifferenceStateEnum differenceState;
        private DifferenceTypeEnum differenceType;
        private ViewDetails viewDetails;
        private DeviceConfigState configurationState;
        private bool areModulesDifferent;
        private bool areModulesEmpty;
        private bool matchesAvailable;
        private string errorText;

        /// <summary>
        /// Device of a topology view (online, offline or configured).
        /// </summary>
        public DeviceData(IDevice device, bool isConfigured, bool isConfigurable, Topology topology)
        {
            IsConfigured = isConfigured;
            IsConfigurable = isConfigurable;
            Topology = topology;
            CreateInterfaces(device);
        }

        /// <summary>
        /// Device of a comparison: the device of one topology and, when both have it, its
        /// counterpart in the other.
        /// </summary>
        public DeviceData(IDevice device, IDevice comparisonDevice, Topology topology, ComparisonDeviceEnum comparisonState)
            : this(device, false, false, topology)
        {
            this.comparisonDevice = comparisonDevice;
            this.comparisonState = comparisonState;
        }

        public IDevice Device
        {
            get { return device; }
            private set
            {
                device = value;
                OnPropertyChanged("Device");
            }
        }

        public Topology Topology { get; private set; }

        public bool IsConfigured { get; }

        public bool IsConfigurable { get; }

        /// <summary>
        /// The ports of the device by port.
        /// </summary>
        public Dictionary<IPort, PortData> PortDataDict { get; private set; } = new Dictionary<IPort, PortData>();

        /// <summary>
        /// The same ports by port number (1, 2, ... over all interfaces in order).
        /// </summary>
        public Dictionary<int, PortData> OrderedPortDict { get; private set; } = new Dictionary<int, PortData>();

        public IDevice ComparisonDevice
        {
            get { return comparisonDevice; }
            set
            {
                comparisonDevice = value;
                OnPropertyChanged("ComparisonDevice");
            }
        }

        /// <summary>
        /// The live device that this (offline) device stands for.
        /// </summary>
        public IDevice OnlineDevice
        {
            get { return onlineDevice; }
            set
            {
                onlineDevice = value;
                OnPropertyChanged("OnlineDevice");
            }
        }

        /// <summary>
        /// The configured device assigned to this real device.
        /// </summary>
        public IDevice ConfiguredDevice
        {
            get { return configuredDevice; }
            set
            {
                configuredDevice = value;
                OnPropertyChanged("ConfiguredDevice");
            }
        }

        public bool IsOnline
        {
            get { return isOnline; }
            set
            {
                isOnline = value;
                OnPropertyChanged("IsOnline");
            }
        }

        /// <summary>
        /// True while the device belongs to the highlighted AR domain.
        /// </summary>
        public bool IsArDomain
        {
            get { return isArDomain; }
            set
            {
                isArDomain = value;
                OnPropertyChanged("IsArDomain");
            }
        }

        public ComparisonDeviceEnum ComparisonState
        {
            get { return comparisonState; }
            set
            {
                comparisonState = value;
                OnPropertyChanged("ComparisonState");
            }
        }

        public DifferenceStateEnum DifferenceState
        {
            get { return differenceState; }
            set
            {
                differenceState = value;
                OnPropertyChanged("DifferenceState");
            }
        }

        public DifferenceTypeEnum DifferenceType
        {
            get { return differenceType; }
            set
            {
                differenceType = value;
                OnPropertyChanged("DifferenceType");
            }
        }

        public ViewDetails ViewDetails
        {
            get { return viewDetails; }
            set
            {
                viewDetails = value;
                OnPropertyChanged("ViewDetails");
            }
        }

        public DeviceConfigState ConfigurationState
        {
            get { return configurationState; }
            set
            {
                configurationState = value;
                OnPropertyChanged("ConfigurationState");
            }
        }

        public bool AreModulesDifferent
        {
            get { return areModulesDifferent; }
            set
            {
                areModulesDifferent = value;
                OnPropertyChanged("AreModulesDifferent");
            }
        }

        public bool AreModulesEmpty
        {
            get { return areModulesEmpty; }
            set
            {
                areModulesEmpty = value;
                OnPropertyChanged("AreModulesEmpty");
            }
        }

        public bool MatchesAvailable
        {
            get { return matchesAvailable; }
            set
            {
                matchesAvailable = value;
                OnPropertyChanged("MatchesAvailable");
            }
        }

        private string deviceOption;

        public string ErrorText
        {
            get { return errorText; }
            set
            {
                errorText = value;
                OnPropertyChanged("ErrorText");
            }
        }

        /// <summary>
        /// The rank of this device among the possible matches of a selected device ("1" is best).
        /// </summary>
        public string DeviceOption
        {
            get { return deviceOption; }
            set
            {
                deviceOption = value;
                OnPropertyChanged("DeviceOption");
            }
        }

        /// <summary>
        /// Score that ranks this device among the possible matches; higher ranks first.
        /// </summary>
        public int DeviceOptionPriority { get; set; }

        /// <summary>
        /// Takes the device and makes port data for each of its ports, interface by interface;
        /// ports that existed before keep their port data (and so their edges and state).
        /// </summary>
        public void CreateInterfaces(IDevice newDevice)
        {
            var oldPorts = PortDataDict;
            var portDataDict = new Dictionary<IPort, PortData>();
            var orderedPortDict = new Dictionary<int, PortData>();
            var ports = newDevice.Interfaces != null && newDevice.Interfaces.Any()
                ? newDevice.Interfaces.SelectMany(i => i.PortList.Select(p => new { Interface = i, Port = p }))
                : newDevice.PortList.Select(p => new { Interface = (IPnInterface)null, Port = p });
            var portNumber = 0;
            foreach (var item in ports.ToList())
            {
                if (item.Port == null || portDataDict.ContainsKey(item.Port))
                {
                    continue;
                }
                if (!oldPorts.TryGetValue(item.Port, out var portData))
                {
                    portData = new PortData(item.Port);
                }
                portNumber++;
                portData.PnInterface = item.Interface;
                portData.PortNumber = portNumber;
                portData.PortIfIndex = item.Port.PortIfIndex;
                portData.RemoteNameOfStation = item.Port.RemoteNameOfStation;
                portData.IsConnected = item.Port.HasNeighbor;
                portDataDict[item.Port] = portData;
                orderedPortDict[portNumber] = portData;
            }
            PortDataDict = portDataDict;
            OrderedPortDict = orderedPortDict;
            Device = newDevice;
            OnPropertyChanged("PortDataDict");
            OnPropertyChanged("OrderedPortDict");
        }

        /// <summary>
        /// Drops the references to the devices and clears the ports.
        /// </summary>
        public void Clear()
        {
            foreach (var portData in PortDataDict.Values)
            {
                portData.Clear();
            }
            PortDataDict = new Dictionary<IPort, PortData>();
            OrderedPortDict = new Dictionary<int, PortData>();
            comparisonDevice = null;
            onlineDevice = null;
            configuredDevice = null;
        }
    }
}
