using PcapDotNet.Packets;
using Dorroro.Scanner.DataStructures;
using Dorroro.Scanner.Pnio.ReadImplicit.Domain;

namespace Dorroro.Scanner.Pnio.ReadImplicit.Processors
{
    /// <summary>
    /// Process of ReadImplicit requests ends here
    /// </summary>
    public class EndProcessor : CyclicRecordProcessor
    {
        public EndProcessor(IReadImplicitActions actions)
            : base(actions)
        {
        }

        /// <summary>
        /// Always true -> Every implicit read request should end in this instance
        /// </summary>
        /// <param name="packet"></param>
        /// <returns></returns>
        public override bool IsValid(Packet packet)
        {
            // As the last link it accepts everything, so no packet ever reaches a null
            // NextProcessor.
            return true;
        }

        /// <summary>
        /// Responses that no earlier processor claims are dropped here with no action.
        /// </summary>
        public override void ProcessCyclicRecord(Packet packet, RequestTableEntry cyclicRequest, bool isOnDemand)
        {

        }
    }
}
