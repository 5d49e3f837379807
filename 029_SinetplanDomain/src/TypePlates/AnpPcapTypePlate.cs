/*
 * Holds one traffic stream found during packet-capture import, carrying addresses, ports,
 * protocol, byte and packet counts, rate parameters and library metadata, plus selection and
 * expansion flags for display. Every settable property raises a change notification on each
 * assignment, even when the value is unchanged. Two read-only properties turn the stream into
 * domain objects: Flow copies network and rate data into a cached flow on every read, and
 * TypePlate builds a type plate from metadata and rate data once and then keeps returning that
 * same object. Neither getter raises a notification.
 */
using System.ComponentModel;
using Dorroro.Domain;
using Sinetplan.Domain.Common;
using Sinetplan.Domain.Network;

namespace Sinetplan.Domain.TypePlates
{
    /// <summary>
    /// Used in PCAP import feature
    /// </summary>
    public class AnpPcapTypePlate : AnpBase, IViewProperties
    {
        private bool isSelected;
        private string name;
        private string sourceIpAddress;
        private string destinationIpAddress;
        private ushort? sourcePort;
        private ushort? destinationPort;
        private TransmissionType transmissionType;
        private IpProtocol protocol;
        private long totalBytes;
        private double updateTimeInMiliseconds;
        private long burst;
        private long maxPacketSize;
        private long sustainableRate;
        private bool isExpanded;
        private bool isExpandedLvl1;
        private bool isExpandedLvl2;
        private IAnpDevice sourceDevice;
        private IAnpDevice destinationDevice;
        private IAnpInterface sourceInterface;
        private IAnpInterface destinationInterface;
        private string productCompany;
        private string productVersion;
        private string product;
        private string company;
        private string author;
        private string version;
        private string description;
        private string category;
        private FlowPriority trafficClass;
        private IAnpFlow flow;
        private IAnpTypePlate typePlate;
        private int packetCount;
        private string sourceMacAddress;
        private string destinationMacAddress;

        /// <summary>
        /// New entries start selected, so an import offers every captured stream until the user
        /// deselects some.
        /// </summary>
        public AnpPcapTypePlate()
        {
            IsSelected = true;
        }

        public string Name
        {
            get => name;
            set
            {
                name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public IAnpDevice SourceDevice
        {
            get => sourceDevice;
            set
            {
                sourceDevice = value; 
                OnPropertyChanged(nameof(SourceDevice));
            }
        }

        public IAnpDevice DestinationDevice
        {
            get => destinationDevice;
            set { destinationDevice = value; 
                OnPropertyChanged(nameof(DestinationDevice));
            }
        }

        public IAnpInterface SourceInterface
        {
            get => sourceInterface;
            set { sourceInterface = value; 
                OnPropertyChanged(nameof(SourceInterface));
            }
        }

        public IAnpInterface DestinationInterface
        {
            get => destinationInterface;
            set { destinationInterface = value; 
                OnPropertyChanged(nameof(DestinationInterface));
            }
        }

        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                isExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));
            }
        }

        public bool IsExpandedLvl1
        {
            get => isExpandedLvl1;
            set { isExpandedLvl1 = value;
                OnPropertyChanged(nameof(IsExpandedLvl1));
            }
        }

        public bool IsExpandedLvl2
        {
            get => isExpandedLvl2;
            set
            {
                isExpandedLvl2 = value;
                OnPropertyChanged(nameof(IsExpandedLvl2));
            }
        }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public string SourceIpAddress
        {
            get => sourceIpAddress;
            set { sourceIpAddress = value; 
                OnPropertyChanged(nameof(SourceIpAddress));
            }
        }

        public string DestinationIpAddress
        {
            get => destinationIpAddress;
            set { destinationIpAddress = value;
                OnPropertyChanged(nameof(DestinationIpAddress));
            }
        }

        public string SourceMacAddress
        {
            get => sourceMacAddress;
            set { sourceMacAddress = value;
                OnPropertyChanged(nameof(SourceMacAddress));
            }
        }

        public string DestinationMacAddress
        {
            get => destinationMacAddress;
            set { destinationMacAddress = value;
                OnPropertyChanged(nameof(DestinationMacAddress));
            }
        }

        public ushort? SourcePort
        {
            get => sourcePort;
            set { sourcePort = value; 
                OnPropertyChanged(nameof(SourcePort));
            }
        }

        public ushort? DestinationPort
        {
            get => destinationPort;
            set { destinationPort = value;
                OnPropertyChanged(nameof(DestinationPort));
            }
        }

        public long TotalBytes
        {
            get => totalBytes;
            set
            {
                totalBytes = value;
                OnPropertyChanged(nameof(TotalBytes));
            }
        }

        public TransmissionType TransmissionType
        {
            get => transmissionType;
            set { transmissionType = value; 
                OnPropertyChanged(nameof(TransmissionType));
            }
        }

        public IpProtocol Protocol
        {
            get => protocol;
            set { protocol = value; 
                OnPropertyChanged(nameof(Protocol));
            }
        }

        public long Burst
        {
            get => burst;
            set { burst = value; 
                OnPropertyChanged(nameof(Burst));
            }
        }

        public long MaxPacketSize
        {
            get => maxPacketSize;
            set { maxPacketSize = value;
                OnPropertyChanged(nameof(MaxPacketSize));
            }
        }

        public long SustainableRate
        {
            get => sustainableRate;
            set { sustainableRate = value;
                OnPropertyChanged(nameof(SustainableRate));
            }
        }

        public FlowPriority TrafficClass
        {
            get => trafficClass;
            set { trafficClass = value;
                OnPropertyChanged(nameof(TrafficClass));
            }
        }

        public int PacketCount
        {
            get => packetCount;
            set { packetCount = value;
                OnPropertyChanged(nameof(PacketCount));
            }
        }

        public string Category
        {
            get => category;
            set { category = value;
                OnPropertyChanged(nameof(Category));
            }
        }

        public string Description
        {
            get => description;
            set { description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        public string Version
        {
            get => version;
            set { version = value;
                OnPropertyChanged(nameof(Version));
            }
        }

        public string Author
        {
            get => author;
            set { author = value;
                OnPropertyChanged(nameof(Author));
            }
        }

        public string Company
        {
            get => company;
            set { company = value;
                OnPropertyChanged(nameof(Company));
            }
        }

        public string Product
        {
            get => product;
            set
            {
                product = value;
                OnPropertyChanged(nameof(Product));
            }
        }

        public string ProductVersion
        {
            get => productVersion;
            set { productVersion = value;
                OnPropertyChanged(nameof(ProductVersion));
            }
        }

        public string ProductCompany
        {
            get => productCompany;
            set { productCompany = value;
                OnPropertyChanged(nameof(ProductCompany));
            }
        }

        /// <summary>
        /// Each read creates the flow on first use, then on every read overwrites it with the
        /// current property values. Later edits to this object therefore show up in the same flow
        /// instance the next time Flow is read.
        /// </summary>
        public IAnpFlow Flow
        {
            get
            {
                flow = ConvertToFlow(flow);
                return flow;
            }
        }

        public IAnpTypePlate TypePlate
        {
            get
            {
                // Conversion runs only while the cached value is null, and then receives null, so
                // a new AnpTypePlate is always built. That plate's CreationDate is set to the
                // current time by its constructor. After the first read the same plate is returned
                // unchanged, so property edits made afterwards are not copied into it.
                typePlate = typePlate ?? ConvertToTypePlate(typePlate);
                return typePlate;
            }
        }

        public double UpdateTimeInMiliseconds
        {
            get => updateTimeInMiliseconds;
            set
            {
                updateTimeInMiliseconds = value; 
                OnPropertyChanged(nameof(UpdateTimeInMiliseconds));
            }
        }
        
        /// <summary>
        /// Copies name, endpoints, interfaces, rate limits, traffic class, transmission type,
        /// protocol and update time onto the given flow, creating one if it is null. Jitter and
        /// LineDepth are forced to -1 on every call. Addresses, ports, MAC addresses, byte and
        /// packet counts and the metadata strings are not carried over.
        /// </summary>
        private IAnpFlow ConvertToFlow(IAnpFlow currentFlow)
        {
            var resultFlow = currentFlow ?? new AnpFlow();

            resultFlow.Name = Name;
            resultFlow.SourceDevice = SourceDevice;
            resultFlow.DestinationDevice = DestinationDevice;

            resultFlow.SourceInterface = SourceInterface;
            resultFlow.DestinationInterface = DestinationInterface;
            resultFlow.Burst = Burst;
            resultFlow.MaxPacketSize = MaxPacketSize;
            resultFlow.SustainableRate = SustainableRate;
            resultFlow.TrafficClass = TrafficClass;
            resultFlow.TransmissionType = TransmissionType;
            resultFlow.Protocol = Protocol;
            resultFlow.UpdateTimeInMiliseconds = UpdateTimeInMiliseconds;
            resultFlow.Jitter = -1;
            resultFlow.LineDepth = -1;
            return resultFlow;
        }

        /// <summary>
        /// Copies name, library metadata (version, description, category, author, company and
        /// product fields) and the rate and traffic parameters onto the given plate, creating one
        /// if it is null. Endpoint, address, port and update-time data do not go into the type
        /// plate.
        /// </summary>
        private IAnpTypePlate ConvertToTypePlate(IAnpTypePlate currentTypePlate)
        {
            IAnpTypePlate resultTypePlate = currentTypePlate ?? new AnpTypePlate();

            resultTypePlate.Name = Name;

            resultTypePlate.Version = Version;
            resultTypePlate.Description = this.Description;
            resultTypePlate.Category = this.Category;
            resultTypePlate.Author = this.Author;
            resultTypePlate.Company = this.Company;
            resultTypePlate.Product = this.Product;
            resultTypePlate.ProductVersion = this.ProductVersion;
            resultTypePlate.ProductCompany = this.ProductCompany;

            resultTypePlate.Burst = Burst;
            resultTypePlate.MaxPacketSize = MaxPacketSize;
            resultTypePlate.SustainableRate = SustainableRate;
            resultTypePlate.TrafficClass = TrafficClass;
            resultTypePlate.TransmissionType = this.TransmissionType;
            resultTypePlate.Protocol = Protocol;

            return resultTypePlate;
        }
    }
}
