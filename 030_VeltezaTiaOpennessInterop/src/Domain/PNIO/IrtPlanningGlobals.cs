/*
 * Maps the Globals element of an IRT planning output document onto typed properties for
 * XmlSerializer, one child element per property, and IrtPlanningOutput holds one instance in its
 * Globals property. A missing element leaves its property at the default: 0 for an int, false for
 * a bool, null for a string. So an absent value cannot be told apart from an explicit 0 or false.
 */
namespace Velteza.Tia.Openness.Interop.Domain.PNIO
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot("Globals")]
    public class IrtPlanningGlobals
    {
        [XmlElement("FramePreamble")]
        public int FramePreamble { get; set; }

        [XmlElement("FrameHeader")]
        public int FrameHeader { get; set; }

        [XmlElement("FrameTrailer")]
        public int FrameTrailer { get; set; }

        [XmlElement("ByteLengthFactor")]
        public int ByteLengthFactor { get; set; }

        [XmlElement("MinInterLsduGap")]
        public int MinInterLsduGap { get; set; }

        [XmlElement("StartTime")]
        public int StartTime { get; set; }

        /// <summary>
        /// Reductions, MaxPhases and ShareEdges are kept as raw text: whatever the element holds is
        /// stored unparsed, and reading its meaning is left to the caller.
        /// </summary>
        [XmlElement("Reductions")]
        public string Reductions { get; set; }

        [XmlElement("MaxPhases")]
        public string MaxPhases { get; set; }

        [XmlElement("MaxTxRxTime")]
        public int MaxTxRxTime { get; set; }

        [XmlElement("AdditionalLinkDelay")]
        public int AdditionalLinkDelay { get; set; }

        [XmlElement("ShortestPaths")]
        public bool ShortestPaths { get; set; }

        [XmlElement("StartAlignedBorder")]
        public bool StartAlignedBorder { get; set; }

        [XmlElement("ShareEdges")]
        public string ShareEdges { get; set; }

        [XmlElement("SendSyncLast")]
        public bool SendSyncLast { get; set; }

        [XmlElement("RedShiftTxOffset")]
        public int RedShiftTxOffset { get; set; }

        [XmlElement("RedShift")]
        public bool RedShift { get; set; }

        [XmlElement("MaxTimeLag")]
        public int MaxTimeLag { get; set; }

        [XmlElement("AdaptTimeLag")]
        public bool AdaptTimeLag { get; set; }

        [XmlElement("CheckForSingleRing")]
        public bool CheckForSingleRing { get; set; }

        [XmlElement("ReportResourceConflicts")]
        public bool ReportResourceConflicts { get; set; }

        [XmlElement("FrameMinDataLength")]
        public int FrameMinDataLength { get; set; }

        /// <summary>
        /// The quoted XML names SFCRC16, SFEndDelimiter and SFFrameAppendix are what the document
        /// must match, so renaming the C# properties changes nothing on the wire.
        /// </summary>
        [XmlElement("SFCRC16")]
        public int SfCrc16 { get; set; }

        [XmlElement("SFEndDelimiter")]
        public int SfEndDelimiter { get; set; }

        [XmlElement("SFFrameAppendix")]
        public int SfFrameAppendix { get; set; }
    }
}
