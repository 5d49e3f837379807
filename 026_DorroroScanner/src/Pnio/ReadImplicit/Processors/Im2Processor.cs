/*
 * Handles the I&M2 implicit-read answer by storing the record's date as the device's installation
 * date. It then requests the I&M3 response type with the value 8, continuing the chain that
 * Im1Processor starts and Im3Processor ends.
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
    /// Implicit Read processing of the I&amp;M2 record.
    /// </summary>
    public class Im2Processor : ImProcessor
    {
        private ScannerDataManager dataManager;

        public Im2Processor(ScannerDataManager dataManager, IReadImplicitActions actions)
            : base(actions)
        {
            this.dataManager = dataManager;
        }

        public override bool IsValid(Packet packet)
        {
            return packet.Validate(ResponseTypes.PNIO_CM_IM_2) && this.dataManager.ProcessorManager.ReadImplicit.ContainsCyclicRequest(packet);
        }

        public override void ProcessCyclicRecord(Packet packet, RequestTableEntry cyclicRequest, bool isOnDemand)
        {
            var im2Record = packet.Im2Record();
            var device = cyclicRequest.Parameters.Device;
            // If the record cannot be parsed, the previous installation date is kept, yet the I&M3
            // request is still sent.
            if (im2Record != null)
            {
                device.ImData.InstallationDate = im2Record.ImDate;
            }

            this.SendNextRequest(cyclicRequest, (ushort)ResponseTypes.PNIO_CM_IM_3, 8, isOnDemand);
        }
    }
}
