/*
 * Groups a single controller element with a list of output frames.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Velteza.Tia.Openness.Interop.Domain.PNIO
{
    [Serializable]
    [XmlRoot("SLCOutputData")]
    public class SlcOutputData
    {
        public SlcOutputData()
        {
            // Frames starts empty. Controller stays null unless set, and a null Controller is left
            // out of the XML.
            Frames = new List<SlcOutputFrame>();
        }

        [XmlElement("Controller")]
        public SlcOutputController Controller { get; set; }

        [XmlArray("Frames")]
        [XmlArrayItem("Frame")]
        public List<SlcOutputFrame> Frames { get; set; }
    }
}
