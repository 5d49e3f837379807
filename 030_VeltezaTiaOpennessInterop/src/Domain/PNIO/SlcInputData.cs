using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Velteza.Tia.Openness.Interop.Domain.PNIO
{
    /// <summary>
    /// Input frames of the send-clock planning file; the list starts empty.
    /// </summary>
    [Serializable]
    [XmlRoot("SLCInputData")]
    public class SlcInputData
    {
        public SlcInputData()
        {
            Frames = new List<SlcInputFrame>();
        }

        [XmlArray("Frames")]
        [XmlArrayItem("Frame")]
        public List<SlcInputFrame> Frames { get; set; }
    }
}
