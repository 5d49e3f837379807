/*
 * Maps three fingerprint child elements as opaque strings; this type stores them as read, with no
 * comparison or validation.
 */
namespace Velteza.Tia.Openness.Interop.Domain.PNIO
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot("Fingerprints")]
    public class IrtPreplanningFingerprints
    {
        [XmlElement("InputFingerprint")]
        public string InputFingerprint { get; set; }

        [XmlElement("OptionsFingerprint")]
        public string OptionsFingerprint { get; set; }

        [XmlElement("OutputFingerprint")]
        public string OutputFingerprint { get; set; }
    }
}
