namespace Velteza.Tia.Openness.Interop.Domain.PNIO
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// Root of the IRT pre-planning output file ("...PrepRun.xml").
    /// </summary>
    [Serializable]
    [XmlRoot("IRT_PreplanningOutput")]
    public class IrtPreplanningOutput
    {
        public IrtPreplanningOutput()
        {
            // Starts empty, so a file without DfpFrames reads as an empty list, not null. The
            // other elements stay null when they are absent.
            this.DfpFrames = new List<IrtPreplanningDfpFrame>();
        }

        [XmlElement("VersionInfo")]
        public IrtPlanningVersionInfo VersionInfo { get; set; }

        [XmlElement("Fingerprints")]
        public IrtPreplanningFingerprints Fingerprints { get; set; }

        [XmlElement("Globals")]
        public IrtPreplanningGlobals Globals { get; set; }

        [XmlElement("CalculatedValues")]
        public IrtPreplanningCalculatedValues CalculatedValues { get; set; }

        [XmlArray("DfpFrames")]
        [XmlArrayItem("DfpFrame")]
        public List<IrtPreplanningDfpFrame> DfpFrames { get; set; }
    }
}
