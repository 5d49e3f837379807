using Sinetplan.Domain.Common;
using Sinetplan.Domain.Interfaces;
using Dorroro.Utilities.SerializableCollections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System;
using System.Linq;

namespace Sinetplan.Domain.Network
{
    /// <summary>
    /// NES Asic 
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "Asic")]
    public class AnpAsic : AnpBase, IAnpAsic, INetworkElement
    {
        private int id;
        private string name;
        /// <summary>
        /// Null until set by the caller, so MinPortId and MaxPortId throw NullReferenceException on
        /// an instance that never had port ids assigned.
        /// </summary>
        private List<int> portIdsInAsicList;
        private ForwardingMode forwardingMode;
        private QueueMemoryStrategy queueMemoryStrategy;
        private long queueMemory;
        /// <summary>
        /// Marked XmlIgnore on the property, so internal ports are not written by XmlSerializer and
        /// must be rebuilt after loading.
        /// </summary>
        private SerializableCollection<IAnpInternalPort> internalPortList;
        private int asicId;

        /// <summary>
        /// NES Asic 
        /// </summary>
        public AnpAsic()
        {
            // Starts empty rather than null so bindings and string operations on Name work before
            // any value is assigned.
            Name = string.Empty;
            // Created here so callers can add ports at once; the setter can still replace it, and
            // replacing raises a change for the whole list.
            InternalPortList = new SerializableCollection<IAnpInternalPort>();
        }

        /// <summary>
        /// Gets or Sets Asic Id
        /// </summary>
        public int Id
        {
            get { return id; }
            set
            {
                id = value;
                OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// Gets or Sets the Asic Id
        /// </summary>
        [XmlIgnore]
        public int AsicId
        {
            get
            {
                return asicId;
            }

            set
            {
                asicId = value;
                OnPropertyChanged("AsicId");
            }
        }

        /// <summary>
        /// Gets or Sets the Asic Name
        /// </summary>
        [XmlIgnore]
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
        /// Gets or Sets the Port Ids 
        /// </summary>
        [XmlIgnore]
        public List<int> PortIdsInAsicList
        {
            get { return portIdsInAsicList; }
            set
            {
                portIdsInAsicList = value;
                OnPropertyChanged("PortIdsInAsicList");
            }
        }

        /// <summary>
        /// Gets or Sets the Forwarding Mode
        /// </summary>
        [XmlIgnore]
        public ForwardingMode ForwardingMode
        {
            get { return forwardingMode; }
            set
            {
                forwardingMode = value;
                OnPropertyChanged("ForwardingMode");
            }
        }

        /// <summary>
        /// Gets or Sets the  Queue Memory Strategy
        /// </summary>
        [XmlIgnore]
        public QueueMemoryStrategy QueueMemoryStrategy
        {
            get { return queueMemoryStrategy; }
            set
            {
                queueMemoryStrategy = value;
                OnPropertyChanged("QueueMemoryStrategy");
            }
        }

        /// <summary>
        /// Gets or Sets the Queue Memory
        /// </summary>
        [XmlIgnore]
        public long QueueMemory
        {
            get { return queueMemory; }
            set
            {
                queueMemory = value;
                OnPropertyChanged("QueueMemory");
            }
        }

        /// <summary>
        /// Gets or Sets the Internal Port List
        /// </summary>
        [XmlIgnore]
        public SerializableCollection<IAnpInternalPort> InternalPortList
        {
            get { return internalPortList; }
            set
            {
                internalPortList = value;
                OnPropertyChanged("InternalPortList");
            }
        }

        /// <summary>
        /// Gets min Port Id of the Asic or throw an exception 
        /// </summary>
        public int MinPortId
        {
            // Enumerable.Min throws InvalidOperationException on an empty list and
            // NullReferenceException when the list is null.
            get { return PortIdsInAsicList.Min(); }
        }

        /// <summary>
        /// Gets max Port Id of the Asic or throw an exception 
        /// </summary>
        public int MaxPortId
        {
            get
            {
                // Same rule as MinPortId: an empty or unset list throws instead of returning a
                // default.
                return PortIdsInAsicList.Max();
            }
        }
    }
}
