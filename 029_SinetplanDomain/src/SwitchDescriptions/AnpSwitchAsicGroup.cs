namespace Sinetplan.Domain.SwitchDescriptions
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using Common;
    using Dorroro.Utilities.SerializableCollections;


    [GeneratedCodeAttribute("System.Xml", "4.6.81.0")]
    [SerializableAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://siemens.com/DeviceDescriptionSchema")]
    [XmlRootAttribute("AsicGroup", Namespace = "http://siemens.com/DeviceDescriptionSchema",
        IsNullable = true)]
    public class AnpSwitchAsicGroup : AnpBase
    {
        private int interfaceId;


        private SerializableCollection<AnpSwitchAsic> asicList;


        public AnpSwitchAsicGroup()
        {
            AsicList = new SerializableCollection<AnpSwitchAsic>();
        }


        [XmlAttributeAttribute(AttributeName = "InterfaceId")]
        public int InterfaceId
        {
            get { return interfaceId; }
            set
            {
                interfaceId = value;
                OnPropertyChanged("InterfaceId");
            }
        }

        [XmlElement(ElementName = "AsicList")]
        public SerializableCollection<AnpSwitchAsic> AsicList
        {
            get { return asicList; }
            set
            {
                asicList = value;
                OnPropertyChanged("AsicList");
            }
        }
    }
}
