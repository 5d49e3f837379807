/*
 * Maps the Version and Compiled attributes as plain strings, null when absent; neither is parsed
 * into a version or a date.
 */
namespace Velteza.Tia.Openness.Interop.Domain.PNIO
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot("VersionInfo")]
    public class IrtPlanningVersionInfo
    {
        [XmlAttribute("Version")]
        public string Version { get; set; }

        [XmlAttribute("Compiled")]
        public string Compiled { get; set; }
    }
}
