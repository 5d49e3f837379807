/*
 * Describes a link between two ports. Each end is addressed by ids at every level: device, rack,
 * module, interface and port. Ten int attributes, five per side, locate the ports instead of
 * object references, so a connection can be written to XML. It must be resolved against the
 * hardware tree to find the actual ports. A missing attribute reads as 0.
 */
using System;
using System.Xml.Serialization;

namespace Velteza.Tia.Openness.Interop.Domain.Network
{
    [Serializable]
    [XmlRoot("Connection")]
    public class TiaConnection
    {
        [XmlAttribute("SourceDeviceId")]
        public int SourceDeviceId { get; set; }

        [XmlAttribute("SourceRackId")]
        public int SourceRackId { get; set; }

        [XmlAttribute("SourceModuleId")]
        public int SourceModuleId { get; set; }

        [XmlAttribute("SourceInterfaceId")]
        public int SourceInterfaceId { get; set; }

        [XmlAttribute("SourcePortId")]
        public int SourcePortId { get; set; }

        [XmlAttribute("TargetDeviceId")]
        public int TargetDeviceId { get; set; }

        [XmlAttribute("TargetRackId")]
        public int TargetRackId { get; set; }

        [XmlAttribute("TargetModuleId")]
        public int TargetModuleId { get; set; }

        [XmlAttribute("TargetInterfaceId")]
        public int TargetInterfaceId { get; set; }

        [XmlAttribute("TargetPortId")]
        public int TargetPortId { get; set; }
    }
}
