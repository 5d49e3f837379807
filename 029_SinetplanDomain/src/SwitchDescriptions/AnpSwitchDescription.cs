namespace Sinetplan.Domain.SwitchDescriptions
{
    using System.Xml.Serialization;
    using Sinetplan.Domain.Languages;
    using Sinetplan.Domain.Network;
    using Sinetplan.Domain.Common;
    using Sinetplan.Domain.Interfaces;
    using System.Linq;
    using System.Threading;
    using System.IO;
    using Dorroro.Utilities.SerializableCollections;
    using System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://siemens.com/DeviceDescriptionSchema")]
    [System.Xml.Serialization.XmlRootAttribute("DeviceDescription", Namespace = "http://siemens.com/DeviceDescriptionSchema", IsNullable = true)]
    public class AnpSwitchDescription : AnpBase, IAnpSwitchDescription, ILibraryType, Dorroro.Domain.IViewProperties
    {
        private static System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(AnpSwitchDescription));
        private string image;
        private string sinetplanVersion;
        private string name;
        private string softwareVersion;
        private string orderNumber;
        private string category;
        private string mainFamily;
        private string productFamily;
        private string deviceId;
        private string vendorId;
        private SnpDeviceRole role;
        private string vendor;
        private string hardwareVersion;
        private ForwardingMode forwardingMode;
        private int descriptionTextId;
        private string deviceType;
        private bool isHsync;
        private SerializableCollection<AnpSwitchInterface> interfaceList;
        private SerializableCollection<AnpLanguage> languageList;
        private string fileName;
        private string filePath;
        private bool isChanged;
        private LibraryType libraryType;
        private string hash;
        private bool error;
        private bool isExpanded;
        private bool isExpandedLvl1;
        private bool isExpandedLvl2;
        private bool isSelected;
        private bool isEncrypted;
        private SerializableCollection<AnpSwitchAsicGroup> asicGroupList;
        private string modificationDate;
        private string configurationName;
        private string hashV1;

        public AnpSwitchDescription()
        {
            LanguageList = new SerializableCollection<AnpLanguage>();
            InterfaceList = new SerializableCollection<AnpSwitchInterface>();
            AsicGroupList = new SerializableCollection<AnpSwitchAsicGroup>();

            SinetplanVersion = string.Empty;
            Name = string.Empty;
            SoftwareVersion = string.Empty;
            ConfigurationName = string.Empty;
            OrderNumber = string.Empty;
            Category = string.Empty;
            MainFamily = string.Empty;
            ProductFamily = string.Empty;
            DeviceId = "0x0000";
            VendorId = "0x0000";
            Vendor = string.Empty;
            HardwareVersion = string.Empty;
            Type = string.Empty;
            FileName = string.Empty;
            FilePath = string.Empty;
            Hash = string.Empty;
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="SinetplanVersion")]
        public string SinetplanVersion
        {
            get
            {
                return this.sinetplanVersion;
            }
            set
            {
                this.sinetplanVersion = value;
                this.OnPropertyChanged("SinetplanVersion");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="Name")]
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
                this.OnPropertyChanged("Name");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "ConfigurationName")]
        public string ConfigurationName
        {
            get
            {
                return configurationName;
            }
            set
            {
                configurationName = value;
                this.OnPropertyChanged("ConfigurationName");
                this.OnPropertyChanged("ConfigurationVersion");
            }
        }

        public bool ShouldSerializeConfigurationName()
        {
            return !string.IsNullOrEmpty(ConfigurationName);
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "SoftwareVersion")]
        public string SoftwareVersion
        {
            get
            {
                return softwareVersion;
            }
            set
            {
                softwareVersion = value;
                this.OnPropertyChanged("SoftwareVersion");
                this.OnPropertyChanged("ConfigurationVersion");
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string ConfigurationVersion
        {
            get
            {
                if (!string.IsNullOrEmpty(ConfigurationName))
                {
                    return $"{SoftwareVersion} - {ConfigurationName}";
                }
                else
                {
                    return SoftwareVersion;
                }
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="OrderNumber")]
        public string OrderNumber
        {
            get
            {
                return this.orderNumber;
            }
            set
            {
                this.orderNumber = value;
                this.OnPropertyChanged("OrderNumber");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="Category")]
        public string Category
        {
            get
            {
                return this.category;
            }
            set
            {
                this.category = value;
                this.OnPropertyChanged("Category");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="MainFamily")]
        public string MainFamily
        {
            get
            {
                return this.mainFamily;
            }
            set
            {
                this.mainFamily = value;
                this.OnPropertyChanged("MainFamily");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="ProductFamily")]
        public string ProductFamily
        {
            get
            {
                return this.productFamily;
            }
            set
            {
                this.productFamily = value;
                this.OnPropertyChanged("ProductFamily");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="VendorId")]
        public string VendorId
        {
            get
            {
                return this.vendorId;
            }
            set
            {
                this.vendorId = value;
                this.OnPropertyChanged("VendorId");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="DeviceId")]
        public string DeviceId
        {
            get
            {
                return this.deviceId;
            }
            set
            {
                this.deviceId = value;
                this.OnPropertyChanged("DeviceId");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("Role")]
        public SnpDeviceRole Role
        {
            get
            {
                return this.role;
            }
            set
            {
                this.role = value;
                this.OnPropertyChanged("Role");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="Vendor")]
        public string Vendor
        {
            get
            {
                return this.vendor;
            }
            set
            {
                this.vendor = value;
                this.OnPropertyChanged("Vendor");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="HardwareVersion")]
        public string HardwareVersion
        {
            get
            {
                return this.hardwareVersion;
            }
            set
            {
                this.hardwareVersion = value;
                this.OnPropertyChanged("HardwareVersion");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="ForwardingMode")]
        public ForwardingMode ForwardingMode
        {
            get
            {
                return forwardingMode;
            }
            set
            {
                forwardingMode = value;
                OnPropertyChanged("ForwardingMode");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="DescriptionTextId")]
        public int DescriptionTextId
        {
            get
            {
                return this.descriptionTextId;
            }
            set
            {
                this.descriptionTextId = value;
                this.OnPropertyChanged("DescriptionTextId");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="DeviceType")]
        public string Type
        {
            get
            {
                return this.deviceType;
            }
            set
            {
                this.deviceType = value;
                this.OnPropertyChanged("Type");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="Image")]
        public string Image
        {
            get
            {
                return image;
            }
            set
            {
                image = value;
                OnPropertyChanged("Image");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "IsHsync")]
        public bool IsHsync
        {
            get
            {
                return isHsync;
            }
            set
            {
                isHsync = value;
                OnPropertyChanged(nameof(IsHsync));
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName="InterfaceList")]
        public SerializableCollection<AnpSwitchInterface> InterfaceList
        {
            get
            {
                return interfaceList;
            }
            set
            {
                interfaceList = value;
                OnPropertyChanged("InterfaceList");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName="AsicGroupList")]
        public SerializableCollection<AnpSwitchAsicGroup> AsicGroupList
        {
            get
            {
                return asicGroupList;
            }
            set
            {
                asicGroupList = value;
                OnPropertyChanged("AsicGroupList");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName="LanguageList")]
        public SerializableCollection<AnpLanguage> LanguageList
        {
            get
            {
                return languageList;
            }
            set
            {
                languageList = value;
                OnPropertyChanged("LanguageList");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsSiemensProvided { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string TempImagePath { get;  set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string Description
        {
            get
            {
                return GetTranslatedOrDefaultTextBasedOnId(DescriptionTextId);
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsEncrypted
        {
            get
            {
                return isEncrypted;
            }
            set
            {
                isEncrypted = value;
                OnPropertyChanged("IsEncrypted");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsChanged
        {
            get
            {
                return isChanged;
            }
            set
            {
                isChanged = value;
                OnPropertyChanged("IsChanged");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                fileName = value;
                OnPropertyChanged("FileName");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string ModificationDate
        {
            get
            {
                return modificationDate;
            }
            set
            {
                modificationDate = value;
                OnPropertyChanged("ModificationDate");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string FilePath
        {
            get
            {
                return filePath;
            }
            set
            {
                filePath = value;
                OnPropertyChanged("FilePath");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string UniqueName
        {
            get
            {
                return $"{Name} [{OrderNumber}  {SoftwareVersion}]";
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string Hash
        {
            get
            {
                return hash;
            }
            set
            {
                hash = value;
                OnPropertyChanged("Hash");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string HashV1
        {
            get
            {
                return hashV1;
            }
            set
            {
                hashV1 = value;
                OnPropertyChanged("HashV1");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public LibraryType LibraryType
        {
            get
            {
                return libraryType;
            }
            set
            {
                libraryType = value;
                OnPropertyChanged("LibraryType");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Error
        {
            get
            {
                return error;
            }
            set
            {
                error = value;
                OnPropertyChanged("Error");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsExpanded
        {
            get
            {
                return isExpanded;
            }
            set
            {
                isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsExpandedLvl1
        {
            get
            {
                return isExpandedLvl1;
            }
            set
            {
                isExpandedLvl1 = value;
                OnPropertyChanged("IsExpandedLvl1");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsExpandedLvl2
        {
            get
            {
                return isExpandedLvl2;
            }
            set
            {
                isExpandedLvl2 = value;
                OnPropertyChanged("IsExpandedLvl2");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public string GetTranslatedOrDefaultTextBasedOnId(int textId)
        {
            string text = string.Empty;
            
            string currentCulture = Thread.CurrentThread.CurrentUICulture.ToString();

            AnpLanguage language = LanguageList.FirstOrDefault(l => l.Culture == currentCulture);

            if (language == null)
            {
                language = LanguageList.FirstOrDefault(l => l.Culture == "en");
            }

            if (language != null)
            {
                AnpText translation = language.TextList.FirstOrDefault(t => t.TextId == textId);

                if (translation != null)
                {
                    text = translation.Value;
                }
            }

            return text;
        }

        public string GetTranslatedText(int textId, string culture)
        {
            string text = null;

            AnpLanguage language = LanguageList.FirstOrDefault(l => l.Culture == culture);

            if (language != null)
            {
                AnpText translation = language.TextList.FirstOrDefault(t => t.TextId == textId);

                if (translation != null)
                {
                    text = translation.Value;
                }
            }

            return text;
        }

        public void RefreshDescription()
        {
            OnPropertyChanged("Description");
        }

        public AnpSwitchDescription Clone(bool cloneViewProperties)
        {
            AnpSwitchDescription clone = null;

            using (MemoryStream ms = new MemoryStream ())
            {
                serializer.Serialize(ms, this);
                ms.Position = 0;
                ms.Seek(0, SeekOrigin.Begin);
                clone = (AnpSwitchDescription)serializer.Deserialize(ms);
            }

            clone.IsEncrypted = IsEncrypted;
            clone.IsChanged = IsChanged;
            clone.FileName = FileName;
            clone.FilePath = FilePath;
            clone.LibraryType = LibraryType;
            clone.Error = Error;
            clone.Image = Image;
            clone.IsHsync = IsHsync;
            clone.IsSiemensProvided = false;

            if (!cloneViewProperties)
            {
                clone.IsExpanded = false;
                clone.IsExpandedLvl1 = false;
                clone.IsExpandedLvl2 = false;
                clone.IsSelected = false;
            }


            return clone;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is IAnpSwitchDescription switchDesc))
            {
                return false;
            }

            if (string.IsNullOrEmpty(Hash))
            {
                Hash = AnpSwitchDescriptionHash.GetHash(this);
            }

            if (string.IsNullOrEmpty(switchDesc.Hash))
            {
                switchDesc.Hash = AnpSwitchDescriptionHash.GetHash(switchDesc);
            }

            return Hash.Equals(switchDesc.Hash, StringComparison.InvariantCultureIgnoreCase);
        }

        public override int GetHashCode()
        {
            if (string.IsNullOrEmpty(Hash))
            {
                Hash = AnpSwitchDescriptionHash.GetHash(this);
            }

            return StringComparer.InvariantCultureIgnoreCase.GetHashCode(Hash);
        }
    }
}
