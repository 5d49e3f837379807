using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Xml.Serialization;
using Dorroro.Domain;
using Sinetplan.Domain.Common;
using Sinetplan.Domain.Interfaces;

namespace Sinetplan.Domain.TypePlates
{
    [GeneratedCode("System.Xml", "4.0.30319.34234"), DesignerCategory("code"),
     XmlType(Namespace = "http://siemens.com/AnpTypePlateSchema"), Serializable, XmlRoot("TypePlate",
         Namespace = "http://siemens.com/AnpTypePlateSchema", IsNullable = true)]
    public class AnpTypePlate : AnpBase, IAnpTypePlate, ILibraryType, IViewProperties, INotifyPropertyChanged
    {
        public AnpTypePlate()
        {
            CreationDate = DateTime.Now;
        }

        [XmlAttribute(AttributeName = "Name")]
        public string Name
        {
            get => name;
            set
            {
                name = value;
                OnPropertyChanged(nameof(Name));
                OnPropertyChanged(nameof(UniqueName));
            }
        }

        [XmlAttribute(AttributeName = "Category")]
        public string Category
        {
            get => category;
            set
            {
                category = value;
                OnPropertyChanged(nameof(Category));
            }
        }

        [XmlAttribute(AttributeName = "Description")]
        public string Description
        {
            get => description;
            set
            {
                description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        [XmlAttribute(AttributeName = "Version")]
        public string Version
        {
            get => version;
            set
            {
                version = value;
                OnPropertyChanged(nameof(Version));
                OnPropertyChanged(nameof(UniqueName));
            }
        }

        [XmlAttribute(AttributeName = "Author")]
        public string Author
        {
            get => author;
            set
            {
                author = value;
                OnPropertyChanged(nameof(Author));
            }
        }

        [XmlAttribute(AttributeName = "Company")]
        public string Company
        {
            get => company;
            set
            {
                company = value;
                OnPropertyChanged(nameof(Company));
            }
        }

        [XmlAttribute(AttributeName = "CreationDate")]
        public DateTime CreationDate
        {
            get => creationDate;
            set
            {
                creationDate = value;
                OnPropertyChanged(nameof(CreationDate));
            }
        }

        [XmlAttribute(AttributeName = "ModificationDate")]
        public DateTime ModificationDate
        {
            get => modificationDate;
            set
            {
                modificationDate = value;
                OnPropertyChanged(nameof(ModificationDate));
            }
        }

        [XmlAttribute(AttributeName = "Product")]
        public string Product
        {
            get => product;
            set
            {
                product = value;
                OnPropertyChanged(nameof(Product));
            }
        }

        [XmlAttribute(AttributeName = "ProductVersion")]
        public string ProductVersion
        {
            get => productVersion;
            set
            {
                productVersion = value;
                OnPropertyChanged(nameof(ProductVersion));
            }
        }

        [XmlAttribute(AttributeName = "ProductCompany")]
        public string ProductCompany
        {
            get => productCompany;
            set
            {
                productCompany = value;
                OnPropertyChanged(nameof(ProductCompany));
            }
        }

        [XmlAttribute(AttributeName = "MaxPacketSize")]
        public long MaxPacketSize
        {
            get => maxPacketSize;
            set
            {
                maxPacketSize = value;
                OnPropertyChanged(nameof(MaxPacketSize));
            }
        }

        [XmlAttribute(AttributeName = "Burst")]
        public long Burst
        {
            get => burst;
            set
            {
                burst = value;
                OnPropertyChanged(nameof(Burst));
            }
        }

        [XmlAttribute(AttributeName = "SustainableRate")]
        public long SustainableRate
        {
            get => sustainableRate;
            set
            {
                sustainableRate = value;
                OnPropertyChanged(nameof(SustainableRate));
            }
        }

        [XmlAttribute(AttributeName = "TrafficClass")]
        public FlowPriority TrafficClass
        {
            get => trafficClass;
            set
            {
                trafficClass = value;
                OnPropertyChanged(nameof(TrafficClass));
            }
        }

        [XmlAttribute(AttributeName = "TrafficType")]
        public TransmissionType TransmissionType
        {
            get => transmissionType;
            set
            {
                transmissionType = value;
                OnPropertyChanged(nameof(TransmissionType));
            }
        }

        [XmlIgnore]
        public string Hash { get; set; }

        [XmlIgnore]
        public bool IsSiemensProvided { get; set; }

        [XmlIgnore]
        public bool IsChanged
        {
            get => isChanged;
            set
            {
                isChanged = value;
                OnPropertyChanged(nameof(IsChanged));
            }
        }

        [XmlIgnore]
        public LibraryType LibraryType
        {
            get => libraryType;
            set
            {
                libraryType = value;
                OnPropertyChanged(nameof(LibraryType));
            }
        }

        [XmlIgnore]
        public bool Error
        {
            get => error;
            set
            {
                error = value;
                OnPropertyChanged(nameof(Error));
            }
        }

        [XmlIgnore]
        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                isExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));
            }
        }

        [XmlIgnore]
        public bool IsExpandedLvl1
        {
            get => isExpandedLvl1;
            set
            {
                isExpandedLvl1 = value;
                OnPropertyChanged(nameof(IsExpandedLvl1));
            }
        }

        [XmlIgnore]
        public bool IsExpandedLvl2
        {
            get => isExpandedLvl2;
            set
            {
                isExpandedLvl2 = value;
                OnPropertyChanged(nameof(IsExpandedLvl2));
            }
        }

        [XmlIgnore]
        public string FileName
        {
            get => fileName;
            set
            {
                fileName = value;
                OnPropertyChanged(nameof(FileName));
            }
        }

        [XmlIgnore]
        public string FilePath
        {
            get => filePath;
            set
            {
                filePath = value;
                OnPropertyChanged(nameof(FilePath));
            }
        }

        [XmlIgnore]
        public string UniqueName => Name + " " + Version;

        [XmlIgnore]
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        [XmlAttribute(AttributeName = "Protocol")]
        public IpProtocol Protocol
        {
            get => protocol;
            set
            {
                protocol = value;
                OnPropertyChanged(nameof(Protocol));
            }
        }

        [XmlIgnore]
        public bool IsValid
        {
            get => isValid;
            set
            {
                isValid = value;
                OnPropertyChanged(nameof(IsValid));
            }
        }

        private string name;
        private string category;
        private string subcategory;
        private string version;
        private string author;
        private string company;
        private DateTime creationDate;
        private DateTime modificationDate;
        private string product;
        private string productVersion;
        private string productCompany;
        private long maxPacketSize;
        private long burst;
        private long sustainableRate;
        private string description;
        private string fileName;
        private string filePath;
        private bool isChanged;
        private LibraryType libraryType;
        private FlowPriority trafficClass;
        private TransmissionType transmissionType;
        private IpProtocol protocol;
        private bool error;
        private bool isExpanded;
        private bool isExpandedLvl1;
        private bool isExpandedLvl2;
        private bool isSelected;
        private bool isValid;
    }
}
