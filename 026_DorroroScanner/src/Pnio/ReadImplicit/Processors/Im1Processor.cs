/*
 * Handles the I&M1 implicit-read answer. When the record parses, its function and location tags
 * are copied into the device's I&M data. The next read, for the I&M2 response type with the value
 * 4, is always sent, so I&M1, I&M2 and I&M3 are read as a chain.
 */
namespace Dorroro.Scanner.Pnio.ReadImplicit.Processors
{
    using PcapDotNet.Packets;
    using PcapDotNet.Packets.PnioCm;

    using Dorroro.Scanner.DataStructures;
    using Dorroro.Scanner.Infrastructure;
    using Dorroro.Scanner.Pnio.ReadImplicit.Domain;
    using Dorroro.Scanner.Utilities.Extensions;

    /// <summary>
    /// Implicit Read processing of the I&amp;M1 record.
    /// </summary>
    public class Im1Processor : ImProcessor
    {
        private ScannerDataManager dataManager;

        public Im1Processor(ScannerDataManager dataManager, IReadImplicitActions actions)
            : base(actions)
        {
            this.dataManager = dataManager;
        }

        public override bool IsValid(Packet packet)
        {
            return packet.Validate(ResponseTypes.PNIO_CM_IM_1) && this.dataManager.ProcessorManager.ReadImplicit.ContainsCyclicRequest(packet);
        }

        public override void ProcessCyclicRecord(Packet packet, RequestTableEntry cyclicRequest, bool isOnDemand)
        {
            var im1Record = packet.Im1Record();
            var device = cyclicRequest.Parameters.Device;
            // A missing record leaves the stored tags unchanged but does not stop the chain.
            if (im1Record != null)
            {
                device.ImData.Function = im1Record.ImTagFunction;
                device.ImData.Location = im1Record.ImTagLocation;
            }

            this.SendNextRequest(cyclicRequest, (ushort)ResponseTypes.PNIO_CM_IM_2, 4, isOnDemand);
        }
    }
}
