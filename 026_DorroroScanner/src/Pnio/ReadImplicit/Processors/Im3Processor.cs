/*
 * Handles the I&M3 implicit-read answer, the last step of the chain begun by Im1Processor. The
 * record's descriptor is stored in the device's I&M data, and only non-on-demand runs send one
 * more request.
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
    /// Implicit Read processing of the I&amp;M3 record.
    /// </summary>
    public class Im3Processor : ImProcessor
    {
        private ScannerDataManager dataManager;

        public Im3Processor(ScannerDataManager dataManager, IReadImplicitActions actions)
            : base(actions)
        {
            this.dataManager = dataManager;
        }

        public override bool IsValid(Packet packet)
        {
            return packet.Validate(ResponseTypes.PNIO_CM_IM_3) && this.dataManager.ProcessorManager.ReadImplicit.ContainsCyclicRequest(packet);
        }

        public override void ProcessCyclicRecord(Packet packet, RequestTableEntry cyclicRequest, bool isOnDemand)
        {
            var im3Record = packet.Im3Record();
            var device = cyclicRequest.Parameters.Device;
            if (im3Record != null)
            {
                device.ImData.Descriptor = im3Record.ImDescriptor;
            }

            // On-demand reads stop here. For regular cyclic runs, SendNextRequest is called again
            // with the I&M3 response type itself and the value 0, unlike the earlier steps, which
            // name the following record.
            if (!isOnDemand)
            {
                this.SendNextRequest(cyclicRequest, (ushort)ResponseTypes.PNIO_CM_IM_3, 0, isOnDemand);
            }
        }
    }
}
