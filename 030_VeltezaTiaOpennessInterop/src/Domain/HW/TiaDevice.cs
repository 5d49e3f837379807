/*
 * Holds one hardware device as the root of an XML-serialized tree, from device down to racks,
 * modules, interfaces and ports, with Id, Name and TypeName as attributes and a Racks list of Rack
 * elements.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Velteza.Tia.Openness.Interop.Domain.HW
{
    [Serializable]
    [XmlRoot("Device")]
    public class TiaDevice
    {
        public TiaDevice()
        {
            // An empty list lets callers add racks or loop over them without a null check.
            Racks = new List<TiaRack>();
        }

        [XmlAttribute("Id")]
        public int Id { get; set; }

        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("TypeName")]
        public string TypeName { get; set; }

        [XmlArray("Racks")]
        [XmlArrayItem("Rack")]
        public List<TiaRack> Racks { get; set; }
    }
}
