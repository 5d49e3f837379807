/*
 * Ties planning data for PROFINET IO to a device, rack, module and interface. It does this by name
 * strings rather than by the numeric ids the hardware classes use. It carries four optional child
 * elements. A null property is left out when writing, and a missing element leaves its property
 * null when reading.
 */
using System;
using System.Xml.Serialization;
using Velteza.Tia.Openness.Interop.Interfaces;

namespace Velteza.Tia.Openness.Interop.Domain.PNIO
{
    [Serializable]
    [XmlRoot("IoData")]
    public class IoData
    {
        [XmlAttribute("Device")]
        public string DeviceName { get; set; }

        [XmlAttribute("Rack")]
        public string RackName { get; set; }

        [XmlAttribute("Module")]
        public string ModuleName { get; set; }

        [XmlAttribute("Interface")]
        public string InterfaceName { get; set; }

        [XmlElement("SLCInputData")]
        public SlcInputData SlcInputData { get; set; }

        [XmlElement("SLCOutputData")]
        public SlcOutputData SlcOutputData { get; set; }

        [XmlElement("IRTPreplanningOutputData")]
        public IrtPreplanningOutput IrtPreplanningOutput { get; set; }

        [XmlElement("IRTPlanningOutputData")]
        public IrtPlanningOutput IrtPlanningOutput { get; set; }
    }
}
