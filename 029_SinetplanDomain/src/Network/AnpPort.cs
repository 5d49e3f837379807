/*
 * Wraps a device port for network planning and adds link, scheduling, queue and analysis result
 * data to it. The IPort constructor derives the port type from the MAU type and seeds defaults.
 * The Port and IsExternalPort setters keep the wrapped port's IsExternalPort flag in step with
 * this object. Several getters compute or cache values: Uid creates a GUID on first read, PortId
 * is rederived from the wrapped port's global index, and Queues follows the queue list when it has
 * entries. Members marked XmlIgnore, such as Latency, Scheduler, QueueList and the utilization
 * levels, are not persisted and hold constructor defaults after deserialization.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using Dorroro.Domain;
using Dorroro.Domain.Utils;
using Dorroro.Utilities.SerializableCollections;
using Sinetplan.Domain.Common;
using Sinetplan.Domain.Interfaces;
using Sinetplan.Domain.SwitchDescriptions;

namespace Sinetplan.Domain.Network
{
    [Serializable]
    [XmlRoot(ElementName = "Port")]
    public class AnpPort : AnpBase, IAnpPort, INetworkElement, IAnpUidObject
    {
        /// <summary>
        /// Used by XmlSerializer and by the IPort constructor. Every collection and both the
        /// utilization and the user rate objects are created here so later code can read them
        /// without null checks; Latency, Rate and Scheduler get their starting values.
        /// </summary>
        public AnpPort()
        {
            QueueList = new SerializableCollection<IAnpQueue>();
            ServicedFlows = new SerializableCollection<AnpServicedFlow>();
            SupportedRates = new SerializableCollection<IAnpSupportedRate>();
            SchedulerConfiguration = string.Empty;

            Latency = 0.000005d;
            Rate = 1.25E+7;
            Scheduler = SchedulerStrategy.StrictPriority;
            AsicUtilization = new AnpUtilization();
            UserSpecifiedRate = new AnpSupportedRate();
        }

        /// <summary>
        /// Wraps a device port: fiber MAU types give PortType.FO, all others RJ45. Port must
        /// not be null, since its MauType is read at once.
        /// </summary>
        public AnpPort(IPort port)
            : this()
        {
            Port = port;
            Type = MauTypeConverter.IsMauTypeFiberOptic(Port.MauType) ? PortType.FO : PortType.RJ45;
            // These repeat the values already set by this(). Queues = 4 is only the fallback that
            // the Queues getter returns while QueueList is empty.
            Latency = 0.000005d;
            Rate = 1.25E+7;
            Scheduler = SchedulerStrategy.StrictPriority;
            Queues = 4;
        }

        [XmlAttribute(AttributeName = "Uid")]
        public string Uid
        {
            // The id is created lazily, so an object loaded without a Uid attribute gets a fresh
            // GUID the first time it is read or serialized. Setting null makes the next read
            // create a new one.
            get { return uid ?? (uid = Guid.NewGuid().ToString()); }
            set { uid = value; }
        }

        [XmlAttribute(AttributeName = "Id")]
        public int Id
        {
            get { return id; }
            set
            {
                id = value;
                OnPropertyChanged("Id");
            }
        }

        [XmlAttribute(AttributeName = "ConnectionId")]
        public int ConnectionId
        {
            get { return connectionId; }
            set
            {
                connectionId = value;
                OnPropertyChanged("ConnectionId");
            }
        }

        [XmlAttribute(AttributeName = "Name")]
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Not persisted. After loading, the topology rebinds ports to device ports by matching
        /// PortIfIndex - 1 against PortId.
        /// </summary>
        [XmlIgnore]
        public IPort Port
        {
            get { return port; }
            set
            {
                port = value;
                // The wrapper's IsExternalPort value is pushed onto the new device port, so the
                // device port takes the wrapper's flag rather than the other way round.
                if (Port != null) Port.IsExternalPort = IsExternalPort;
                OnPropertyChanged("Port");
            }
        }

        [XmlIgnore]
        public IAnpPort RemotePort
        {
            // Set in pairs by the topology's LoadConnections, so that two linked ports each point
            // at the other.
            get { return remotePort; }
            set
            {
                remotePort = value;
                OnPropertyChanged("RemotePort");
                // HasNeighbor is derived from RemotePort, so it is announced here as well for
                // bindings.
                OnPropertyChanged("HasNeighbor");
            }
        }

        [XmlIgnore]
        public bool HasNeighbor => RemotePort != null;

        [XmlAttribute(AttributeName = "PortId")]
        public int PortId
        {
            get
            {
                // There may be ports that were deleted from devices but still have connections referring to them
                if (Port != null)
                {
                    // Global indexes are one-based and PortId is zero-based: a PortGlobalIndex of
                    // 3 gives 2, and 0 would give -1, which is clamped to 0. The result is cached
                    // in portId, so it is also the value written to XML.
                    var portGlobalIndex = Port.PortGlobalIndex - 1;
                    portId = Math.Max(portGlobalIndex, 0);
                }

                // Without a wrapped port, the last stored value is returned, such as one read from
                // XML or set explicitly.
                return portId;
            }
            set
            {
                // A value set here stands only while Port is null; the next read with a wrapped
                // port replaces it.
                portId = value;
                OnPropertyChanged("PortId");
            }
        }

        [XmlIgnore]
        public double Latency
        {
            get { return latency; }
            set
            {
                latency = value;
                OnPropertyChanged("Latency");
            }
        }

        [XmlAttribute(AttributeName = "Rate")]
        public double Rate
        {
            get { return rate; }
            set
            {
                rate = value;
                OnPropertyChanged("Rate");
            }
        }

        [XmlIgnore]
        public SchedulerStrategy Scheduler
        {
            get { return scheduler; }
            set
            {
                scheduler = value;
                OnPropertyChanged("Scheduler");
            }
        }

        [XmlIgnore]
        public string SchedulerConfiguration
        {
            get { return schedulerConfiguration; }
            set
            {
                schedulerConfiguration = value;
                OnPropertyChanged("SchedulerConfiguration");
            }
        }

        [XmlIgnore]
        public int Queues
        {
            get
            {
                // Requires QueueList to be non-null. A non-empty list wins and its count is
                // cached, so after a list of 8 queues is emptied the getter still returns 8 until
                // Queues is set again.
                if (QueueList.Count > 0)
                    queues = QueueList.Count;

                return queues;
            }
            set
            {
                // No PropertyChanged is raised for Queues.
                queues = value;
            }
        }

        [XmlIgnore]
        public SerializableCollection<IAnpQueue> QueueList
        {
            get { return queueList; }
            set
            {
                queueList = value;
                OnPropertyChanged("QueueList");
            }
        }

        [XmlIgnore]
        public SerializableCollection<IAnpSupportedRate> SupportedRates
        {
            get { return supportedRates; }
            set
            {
                supportedRates = value;
                OnPropertyChanged("SupportedRates");
            }
        }

        [XmlIgnore]
        public IAnpSupportedRate UserSpecifiedRate
        {
            get { return userSpecifiedRate; }
            set
            {
                userSpecifiedRate = value;
                OnPropertyChanged("UserSpecifiedRate");
            }
        }

        /// <summary>
        /// The plain and Rt result pairs for delay, backlog, queue memory and sustainable transmit
        /// utilization are persisted as attributes. The matching UtilizationLevel values are not
        /// persisted and come back as the enum default.
        /// </summary>
        [XmlAttribute(AttributeName = "DelayBound")]
        public double DelayBound
        {
            get { return delayBound; }
            set
            {
                delayBound = value;
                OnPropertyChanged("DelayBound");
            }
        }

        [XmlAttribute(AttributeName = "BacklogBound")]
        public double BacklogBound
        {
            get { return backlogBound; }
            set
            {
                backlogBound = value;
                OnPropertyChanged("BacklogBound");
            }
        }

        [XmlAttribute(AttributeName = "QueueMemoryUtilization")]
        public double QueueMemoryUtilization
        {
            get { return queueMemoryUtilization; }
            set
            {
                queueMemoryUtilization = value;
                OnPropertyChanged("QueueMemoryUtilization");
            }
        }

        [XmlAttribute(AttributeName = "SustainableTxUtilization")]
        public double SustainableTxUtilization
        {
            get { return sustainableTxUtilization; }
            set
            {
                sustainableTxUtilization = value;
                OnPropertyChanged("SustainableTxUtilization");
            }
        }

        [XmlAttribute(AttributeName = "RtDelayBound")]
        public double RtDelayBound
        {
            get { return rtDelayBound; }
            set
            {
                rtDelayBound = value;
                OnPropertyChanged("RtDelayBound");
            }
        }

        [XmlAttribute(AttributeName = "RtBacklogBound")]
        public double RtBacklogBound
        {
            get { return rtBacklogBound; }
            set
            {
                rtBacklogBound = value;
                OnPropertyChanged("RtBacklogBound");
            }
        }

        [XmlAttribute(AttributeName = "RtQueueMemoryUtilization")]
        public double RtQueueMemoryUtilization
        {
            get { return rtQueueMemoryUtilization; }
            set
            {
                rtQueueMemoryUtilization = value;
                OnPropertyChanged("RtQueueMemoryUtilization");
            }
        }

        [XmlAttribute(AttributeName = "RtSustainableTxUtilization")]
        public double RtSustainableTxUtilization
        {
            get { return rtSustainableTxUtilization; }
            set
            {
                rtSustainableTxUtilization = value;
                OnPropertyChanged("RtSustainableTxUtilization");
            }
        }

        [XmlIgnore]
        public UtilizationLevel QueueUtilizationLevel
        {
            get { return queueUtilizationLevel; }
            set
            {
                queueUtilizationLevel = value;
                OnPropertyChanged("QueueUtilizationLevel");
            }
        }

        [XmlIgnore]
        public UtilizationLevel RtQueueUtilizationLevel
        {
            get { return rtQueueUtilizationLevel; }
            set
            {
                rtQueueUtilizationLevel = value;
                OnPropertyChanged("RtQueueUtilizationLevel");
            }
        }

        [XmlIgnore]
        public UtilizationLevel SustainableTxUtilizationLevel
        {
            get { return sustainableTxUtilizationLevel; }
            set
            {
                sustainableTxUtilizationLevel = value;
                OnPropertyChanged("SustainableTxUtilizationLevel");
            }
        }

        [XmlIgnore]
        public UtilizationLevel RtSustainableTxUtilizationLevel
        {
            get { return rtSustainableTxUtilizationLevel; }
            set
            {
                rtSustainableTxUtilizationLevel = value;
                OnPropertyChanged("RtSustainableTxUtilizationLevel");
            }
        }

        [XmlIgnore]
        public double MaxPortMemory
        {
            get { return maxPortMemory; }
            set
            {
                maxPortMemory = value;
                OnPropertyChanged("MaxPortMemory");
            }
        }

        /// <summary>
        /// Type is persisted. The IPort constructor derives it from the MAU type, but a later Port
        /// assignment does not recompute it.
        /// </summary>
        [XmlAttribute(AttributeName = "Type")]
        public PortType Type
        {
            get { return type; }
            set
            {
                type = value;
                OnPropertyChanged("Type");
                // IsActivated depends on Type, so it is announced together with it.
                OnPropertyChanged("IsActivated");
            }
        }

        /// <summary>
        /// A port counts as activated unless it is a bus adapter whose type is UserSpecified. For
        /// example, a bus adapter with type FO is activated, and any port that is not a bus adapter
        /// is activated whatever its type.
        /// </summary>
        [XmlIgnore]
        public bool IsActivated => !IsBusAdapter || Type != PortType.UserSpecified;

        [XmlAttribute(AttributeName = "IsBusAdapter")]
        public bool IsBusAdapter
        {
            get { return isBusAdapter; }
            set
            {
                isBusAdapter = value;
                OnPropertyChanged("IsBusAdapter");
            }
        }

        [XmlIgnore]
        public IAnpSwitchPort SwitchPort
        {
            get { return switchPort; }
            set
            {
                switchPort = value;
                OnPropertyChanged("SwitchPort");
            }
        }

        /// <summary>
        /// ServicedFlows is the only collection here written to XML. QueueList and SupportedRates
        /// are not, so they come back as the empty lists made in the constructor.
        /// </summary>
        [XmlElement("ServicedFlows")]
        public SerializableCollection<AnpServicedFlow> ServicedFlows
        {
            get { return servicedFlows; }
            set
            {
                servicedFlows = value;
                OnPropertyChanged("ServicedFlows");
            }
        }

        /// <summary>
        /// When loaded from XML, Port is still null, so only this object's flag is set; the flag
        /// reaches the device port once Port is assigned.
        /// </summary>
        [XmlAttribute(AttributeName = "IsExternalPort")]
        public bool IsExternalPort
        {
            get { return isExternalPort; }
            set
            {
                isExternalPort = value;
                // Keeps the wrapped device port's flag in step with this wrapper.
                if (Port != null) Port.IsExternalPort = isExternalPort;

                // Clearing the flag also clears IsExternalPortPropagated, and does so before
                // IsExternalPort is announced. Setting the flag to true leaves the propagated flag
                // as it was.
                if (!isExternalPort)
                    IsExternalPortPropagated = false;

                OnPropertyChanged("IsExternalPort");
            }
        }

        [XmlAttribute(AttributeName = "IsExternalPortPropagated")]
        public bool IsExternalPortPropagated
        {
            get { return isExternalPortPropagated; }
            set
            {
                isExternalPortPropagated = value;
                OnPropertyChanged("IsExternalPortPropagated");
            }
        }

        [XmlAttribute(AttributeName = "IsBlockingBroadcasts")]
        public bool IsBlockingBroadcasts
        {
            get { return isBlockingBroadcasts; }
            set
            {
                isBlockingBroadcasts = value;
                OnPropertyChanged("IsBlockingBroadcasts");
            }
        }

        [XmlAttribute(AttributeName = "IsToolChangerPort")]
        public bool IsToolChangerPort
        {
            get { return isToolChangerPort; }
            set
            {
                isToolChangerPort = value;
                OnPropertyChanged("IsToolChangerPort");
            }
        }

        [XmlIgnore]
        public int InterfaceId
        {
            get { return interfaceId; }
            set
            {
                interfaceId = value;
                OnPropertyChanged("InterfaceId");
            }
        }

        [XmlIgnore]
        public IAnpAsic Asic
        {
            get { return asic; }
            set
            {
                asic = value;
                OnPropertyChanged("Asic");
                OnPropertyChanged("HasAsic");
            }
        }

        /// <summary>
        /// Reads the field directly. It is true exactly when an ASIC has been assigned through
        /// Asic, whose setter also raises HasAsic.
        /// </summary>
        [XmlIgnore]
        public bool HasAsic => asic != null;

        [XmlIgnore]
        public IAnpUtilization AsicUtilization
        {
            get { return asicUtilization; }
            set
            {
                asicUtilization = value;
                OnPropertyChanged("AsicUtilization");
            }
        }

        #region Private Declarations

        private IPort port;
        private IAnpPort remotePort;
        /// <summary>
        /// Cached zero-based port id, overwritten by the PortId getter whenever Port is set.
        /// </summary>
        private int portId;

        private double latency;

        private double rate;
        private SchedulerStrategy scheduler;
        private string schedulerConfiguration;

        /// <summary>
        /// Fallback queue count used while QueueList is empty; the getter also updates it from the
        /// list count.
        /// </summary>
        private int queues;
        private double delayBound;
        private double backlogBound;
        private double queueMemoryUtilization;
        private double sustainableTxUtilization;
        private double rtDelayBound;
        private double rtBacklogBound;
        private double rtQueueMemoryUtilization;
        private double rtSustainableTxUtilization;
        private double maxPortMemory;
        private PortType type;

        private SerializableCollection<IAnpQueue> queueList;

        private SerializableCollection<AnpServicedFlow> servicedFlows;
        private SerializableCollection<IAnpSupportedRate> supportedRates;
        private UtilizationLevel queueUtilizationLevel;
        private UtilizationLevel rtQueueUtilizationLevel;
        private UtilizationLevel sustainableTxUtilizationLevel;
        private UtilizationLevel rtSustainableTxUtilizationLevel;
        private bool isExternalPort;
        private string name;
        private int id;
        private int connectionId;
        private int interfaceId;
        private bool isToolChangerPort;
        private IAnpSupportedRate userSpecifiedRate;
        private IAnpAsic asic;
        private bool isAsicVisible;
        private IAnpUtilization asicUtilization;
        private bool isExternalPortPropagated;
        private bool isBlockingBroadcasts;
        private string uid;

        #endregion

        #region Bus Adapter

        private bool isBusAdapter;

        [XmlIgnore]
        private IAnpSwitchPort switchPort;

        #endregion
    }
}
