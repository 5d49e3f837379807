using Sinetplan.Domain.Common;
using Sinetplan.Domain.Interfaces;
using Dorroro.Utilities.SerializableCollections;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Sinetplan.Domain.Network
{
    /// <summary>
    /// Asic Group definition used for the bypass settings.  
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "AsicGroup")]
    public class AnpAsicGroup : AnpBase, IAnpAsicGroup, INetworkElement
    {
        /// <summary>
        /// Interface id and asic list are XmlIgnore here, so an XmlSerializer round trip keeps none
        /// of the group's fields.
        /// </summary>
        int interfaceId; 
        SerializableCollection<IAnpAsic> asicList;
        private int id;

        /// <summary>
        /// Asic Group definition used for the bypass settings.  
        /// </summary>
        public AnpAsicGroup()
        {
            // Assigned to the field directly, so construction raises no change notification.
            asicList = new SerializableCollection<IAnpAsic>(); 
        }
        /// <summary>
        /// Gets or Sets the Asic Group Id
        /// </summary>
        [XmlIgnore]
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
        /// Gets or Sets the Interface Id
        /// </summary>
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

        /// <summary>
        /// Gets or Sets the Asic List
        /// </summary> 
        [XmlIgnore]
        public SerializableCollection<IAnpAsic> AsicList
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
