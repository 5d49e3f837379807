/*
 * Describes one queue of the generic device description: its priorities as a single text value,
 * empty by default, and an unsigned scheduler priority that defaults to 0.
 */
using System;
using System.Xml.Serialization;

namespace Sinetplan.Domain.ReportObjects
{
    [Serializable]
    [XmlRoot("Queue")]
    public class ReportDeviceDescriptionQueue
    {
        public ReportDeviceDescriptionQueue()
        {
            Priorities = string.Empty;
        }

        [XmlElement(ElementName = "Priorities")]
        public string Priorities { get; set; }

        [XmlElement(ElementName = "SchedulerPriority")]
        public uint SchedulerPriority { get; set; }
    }
}
