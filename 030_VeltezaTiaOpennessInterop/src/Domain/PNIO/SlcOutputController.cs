/*
 * Holds a controller's bandwidth figures as six int attributes. A value that is absent in the XML
 * reads as 0.
 */
using System;
using System.Xml.Serialization;
using Velteza.Tia.Openness.Interop.Interfaces;

namespace Velteza.Tia.Openness.Interop.Domain.PNIO
{
    [Serializable]
    [XmlRoot("Controller")]
    public class SlcOutputController
    {
        /// <summary>
        /// Attribute names use RT and IRT in capitals, unlike the property names.
        /// </summary>
        [XmlAttribute("RTBandwidth")]
        public int RtBandwidth { get; set; }

        [XmlAttribute("IRTBandwidth")]
        public int IrtBandwidth { get; set; }

        [XmlAttribute("Class3Bandwidth")]
        public int Class3Bandwidth { get; set; }

        [XmlAttribute("Class2UnsyncBandwidth")]
        public int Class2UnsyncBandwidth { get; set; }

        [XmlAttribute("Class2SyncBandwidth")]
        public int Class2SyncBandwidth { get; set; }

        [XmlAttribute("Class1Bandwidth")]
        public int Class1Bandwidth { get; set; }
    }
}
