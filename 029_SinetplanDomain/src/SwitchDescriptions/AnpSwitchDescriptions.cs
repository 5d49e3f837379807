/*
 * Holds a list of switch descriptions serialized under a SwitchDescriptions root element. Add and
 * AddRange append entries and flag any that share a name, software version and configuration name;
 * Remove takes an entry out again.
 */
namespace Sinetplan.Domain.SwitchDescriptions
{
    using Dorroro.Utilities.SerializableCollections;
    using Sinetplan.Domain.Common;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "SwitchDescriptions")]
    public class AnpSwitchDescriptions : AnpBase
    {
        private SerializableCollection<IAnpSwitchDescription> switchDescriptionList;

        private IAnpSwitchDescription editedSwitchDescription;

        public AnpSwitchDescriptions()
        {
            SwitchDescriptionList = new Dorroro.Utilities.SerializableCollections.SerializableCollection<IAnpSwitchDescription>();
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "SwitchDescriptionList")]
        public Dorroro.Utilities.SerializableCollections.SerializableCollection<IAnpSwitchDescription> SwitchDescriptionList
        {
            get
            {
                return switchDescriptionList;
            }
            set
            {
                switchDescriptionList = value;
                OnPropertyChanged("SwitchDescriptionList");
            }
        }

        /// <summary>
        /// Each item goes through Add, so duplicates within the batch are flagged as well.
        /// </summary>
        public void AddRange(IEnumerable<IAnpSwitchDescription> switchDescriptions)
        {
            foreach (IAnpSwitchDescription switchDesc in switchDescriptions)
            {
                Add(switchDesc);
            }
        }

        /// <summary>
        /// A match on Name, SoftwareVersion and ConfigurationName (ordinal string ==) sets Error on
        /// the new entry and on the first existing match, and the entry is still appended. For
        /// example, adding a second "X", "V1", "" leaves two entries in the list, both flagged.
        /// </summary>
        public void Add(IAnpSwitchDescription switchDescription)
        {
            if (SwitchDescriptionList.Any(sd => sd.Name == switchDescription.Name && sd.SoftwareVersion == switchDescription.SoftwareVersion && sd.ConfigurationName == switchDescription.ConfigurationName))
            {
                switchDescription.Error = true;
                SwitchDescriptionList.First(sd => sd.Name == switchDescription.Name && sd.SoftwareVersion == switchDescription.SoftwareVersion && sd.ConfigurationName == switchDescription.ConfigurationName).Error = true;
            }

            SwitchDescriptionList.Add(switchDescription);
        }

        public void Remove(IAnpSwitchDescription switchDescription)
        {
            if (SwitchDescriptionList.Contains(switchDescription))
            {
                // The cast requires the argument to be an AnpSwitchDescription; any other
                // IAnpSwitchDescription implementation that passes Contains throws
                // InvalidCastException here.
                SwitchDescriptionList.Remove((AnpSwitchDescription)switchDescription);
            }
        }
    }
}
