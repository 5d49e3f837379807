/*
 * Holds one module in a rack: identity and catalog attributes, a slot position, a classification
 * and its interfaces. Parent points back to the rack but is not serialized, so after reading XML
 * the upward links are null until something fills them.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Velteza.Tia.Openness.Interop.Enums;
using Velteza.Tia.Openness.Interop.Interfaces;

namespace Velteza.Tia.Openness.Interop.Domain.HW
{
    [Serializable]
    [XmlRoot("Module")]
    public class TiaModule
    {
        public TiaModule()
        {
            Interfaces = new List<TiaInterface>();
        }

        [XmlAttribute("Id")]
        public int Id { get; set; }

        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("OrderNumber")]
        public string OrderNumber { get; set; }

        [XmlAttribute("TypeName")]
        public string TypeName { get; set; }

        /// <summary>
        /// The XML attribute name is spelled FirmwarewVersion, and XML names must match exactly.
        /// Files must therefore use that spelling to fill FirmwareVersion.
        /// </summary>
        [XmlAttribute("FirmwarewVersion")]
        public string FirmwareVersion { get; set; }

        [XmlAttribute("PositionNumber")]
        public int PositionNumber { get; set; }

        /// <summary>
        /// Written and read as the enum member name, such as CPU. Text that matches no member makes
        /// deserialization fail.
        /// </summary>
        [XmlAttribute("Classification")]
        public ModuleClassificationEnum Classification { get; set; }

        [XmlArray("Interfaces")]
        [XmlArrayItem("Interface")]
        public List<TiaInterface> Interfaces { get; set; }

        // non serializable
        [XmlIgnore]
        public TiaRack Parent { get; set; }
    }
}
