/*
 * Collects the generic device description settings for the report: one interface setting plus
 * lists of port and queue settings. The constructor creates all three, so values can be set and
 * items added at once; an unfilled instance still writes an interface setting with QueueMemory 0
 * and an empty strategy.
 */
using System;
using System.Xml.Serialization;
using Dorroro.Utilities.SerializableCollections;

namespace Sinetplan.Domain.ReportObjects
{
    [Serializable]
    [XmlRoot("GenericDeviceDescriptionSettings")]
    public class ReportGenericDeviceDescription
    {
        public ReportGenericDeviceDescription()
        {
            InterfaceSetting = new ReportDeviceDescriptionInterface();
            PortSettings = new SerializableCollection<ReportDeviceDescriptionPort>();
            QueueSettings = new SerializableCollection<ReportDeviceDescriptionQueue>();
        }

        [XmlElement(ElementName = "InterfaceSetting")]
        public ReportDeviceDescriptionInterface InterfaceSetting { get; set; }

        [XmlElement(ElementName = "PortSettings")]
        public SerializableCollection<ReportDeviceDescriptionPort> PortSettings { get; set; }

        [XmlElement(ElementName = "QueueSettings")]
        public SerializableCollection<ReportDeviceDescriptionQueue> QueueSettings { get; set; }
    }
}
