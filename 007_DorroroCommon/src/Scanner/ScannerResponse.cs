/*
 * Collects the packets of one scanner exchange: the request packets, the response packets and
 * every packet seen, plus where the trace was written. Callers read the answer through
 * ResponsePacket, which picks the single response or, when several came back, the merged fragments
 * packet.
 */
using PcapDotNet.Packets;
using System.Collections.Generic;
using System.Linq;

namespace Dorroro.Common.Scanner
{
    public class ScannerResponse
    {
        private Packet mergedFragmentsPacket;

        public ScannerResponse()
        {
            RequestPackets = new List<Packet>();
            ResponsePackets = new List<Packet>();
            AllPackets = new List<Packet>();
        }

        /// <summary>
        /// More than one response packet counts as fragmented; zero or one does not.
        /// </summary>
        public bool IsFragmented => ResponsePackets.Count > 1;

        public Packet RequestPacket => RequestPackets.FirstOrDefault();

        public Packet ResponsePacket
        {
            get
            {
                Packet responsePacket;
                if (IsFragmented)
                    responsePacket = MergedFragmentsPacket;
                else
                    responsePacket = ResponsePackets.FirstOrDefault();
                return responsePacket;
            }
        }

        public Packet MergedFragmentsPacket
        {
            get
            {
                // Unless a merged packet was assigned, the last response packet is used and
                // cached; with an empty list the result stays null and is looked up again on the
                // next read.
                if (mergedFragmentsPacket == null)
                    mergedFragmentsPacket = ResponsePackets.LastOrDefault();
                return mergedFragmentsPacket;
            }

            set { mergedFragmentsPacket = value; }
        }

        public string TracePath { get; set; }

        public int TracePacketIndex { get; set; }

        public IList<Packet> RequestPackets { get; internal set; }

        public IList<Packet> ResponsePackets { get; internal set; }

        public IList<Packet> AllPackets { get; internal set; }
    }
}
