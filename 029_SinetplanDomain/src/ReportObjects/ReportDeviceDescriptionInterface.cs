/*
 * Holds the interface-level queue memory settings of the generic device description: a size as an
 * integer, 0 by default, and a strategy name that starts empty.
 */
using System;
using System.Xml.Serialization;

namespace Sinetplan.Domain.ReportObjects
{
    [Serializable]
    [XmlRoot("InterfaceSetting")]
    public class ReportDeviceDescriptionInterface
    {
        public ReportDeviceDescriptionInterface()
        {
            QueueMemoryStrategy = string.Empty;
        }

        [XmlElement(ElementName = "QueueMemory")]
        public int QueueMemory { get; set; }

        [XmlElement(ElementName = "QueueMemoryStrategy")]
        public string QueueMemoryStrategy { get; set; }
    }
}
