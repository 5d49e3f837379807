namespace Velteza.Scanner.Domain
{
    using System.Collections.Generic;
    using System.Linq;

    using PcapDotNet.Packets;

    /// <summary>
    /// The frames of one request and its answer, with where they were traced.
    /// </summary>
    public class ScannerResponse
    {
        private Packet mergedFragmentsPacket;

        public ScannerResponse()
        {
            this.RequestPackets = new List<Packet>();
            this.ResponsePackets = new List<Packet>();
            this.AllPackets = new List<Packet>();
        }

        /// <summary>
        /// More than one answer frame means the answer came in fragments.
        /// </summary>
        public bool IsFragmented => this.ResponsePackets.Count > 1;

        public Packet RequestPacket => this.RequestPackets.FirstOrDefault();

        /// <summary>
        /// The answer; for a fragmented one, the frame that holds the joined fragments.
        /// </summary>
        public Packet ResponsePacket => this.IsFragmented ? this.MergedFragmentsPacket : this.ResponsePackets.FirstOrDefault();

        /// <summary>
        /// The joined fragments; until they are set, the last answer frame.
        /// </summary>
        public Packet MergedFragmentsPacket
        {
            get
            {
                if (this.mergedFragmentsPacket == null)
                {
                    this.mergedFragmentsPacket = this.ResponsePackets.LastOrDefault();
                }

                return this.mergedFragmentsPacket;
            }

            set
            {
                this.mergedFragmentsPacket = value;
            }
        }

        public string TracePath { get; set; }

        public int TracePacketIndex { get; set; }

        public List<Packet> RequestPackets { get; set; }

        public List<Packet> ResponsePackets { get; set; }

        public List<Packet> AllPackets { get; set; }
    }
}
