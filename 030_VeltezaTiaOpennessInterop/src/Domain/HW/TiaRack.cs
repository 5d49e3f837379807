/*
 * Holds one rack of a device with its catalog attributes and the modules it carries. Parent, the
 * owning device, is not written to XML and is not set by the constructor.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Velteza.Tia.Openness.Interop.Interfaces;

namespace Velteza.Tia.Openness.Interop.Domain.HW
{
    [Serializable]
    [XmlRoot("Rack")]
    public class TiaRack
    {
        public TiaRack()
        {
            // Starts empty so modules can be added or enumerated without a null check.
            Modules = new List<TiaModule>();
        }

        [XmlAttribute("Id")]
        public int Id { get; set; }

        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("OrderNumber")]
        public string OrderNumber { get; set; }

        [XmlAttribute("FirmwareVersion")]
        public string FirmwareVersion { get; set; }

        [XmlAttribute("TypeName")]
        public string TypeName { get; set; }

        [XmlArray("Modules")]
        [XmlArrayItem("Module")]
        public List<TiaModule> Modules { get; set; }

        // non serializable
        [XmlIgnore]
        public TiaDevice Parent { get; set; }
    }
}
