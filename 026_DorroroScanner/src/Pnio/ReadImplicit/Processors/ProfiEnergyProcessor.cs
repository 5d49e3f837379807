/*
 * Determines whether a device answers the PROFIenergy record by probing its modules slot by slot.
 * A response with ErrorCode 0, or with ErrorCode1 equal to 181, flags support and remembers the
 * answering slot. Any other status sends the same record read to the next suitable module, whose
 * answer comes back through this processor again.
 */
namespace Dorroro.Scanner.Pnio.ReadImplicit.Processors
{
    using System.Linq;

    using PcapDotNet.Packets;
    using PcapDotNet.Packets.PnioCm;

    using Dorroro.Scanner.DataStructures;
    using Dorroro.Scanner.Infrastructure;
    using Dorroro.Scanner.Pnio.ReadImplicit.Domain;
    using Dorroro.Scanner.Utilities.Extensions;

    using Velteza.Scanner.Domain.Interfaces;

    internal class ProfiEnergyProcessor : CyclicRecordProcessor
    {
        private readonly ScannerDataManager dataManager;

        public ProfiEnergyProcessor(ScannerDataManager dataManager, IReadImplicitActions actions)
            : base(actions)
        {
            this.dataManager = dataManager;
        }

        public override bool IsValid(Packet packet)
        {
            return packet.Validate(ResponseTypes.PNIO_CM_PE) && this.dataManager.ProcessorManager.ReadImplicit.ContainsCyclicRequest(packet);
        }

        public override void ProcessCyclicRecord(Packet packet, RequestTableEntry cyclicRequest, bool isOnDemand)
        {
            var device = cyclicRequest.Parameters.Device;
            var response = packet.PnioCmImplicitRead();
            // The device is marked as checked on every answer, whether or not support is found.
            device.ProfiEnergy.IsProfiEnergyChecked = true;

            // The null-conditional makes a missing Status fail both tests, so it falls into the
            // probing branch.
            if (response.Status?.ErrorCode == 0
                || response.Status?.ErrorCode1 == 181)
            {
                device.ProfiEnergy.IsProfiEnergySupported = true;
                device.ProfiEnergy.ProfiEnergySlot = response.ReadResHeader.SlotNumber;
            }
            else
            {
                IScannerModule module = null;

                // try the slots following the answered one
                var moduleIndex = response.ReadResHeader.SlotNumber;
                moduleIndex++;
                // The loop yields the lowest-slot module above the answered slot whose I&M record
                // is available. Example: answered slot 2 and modules at 1, 3 and 5, with only 5
                // having an I&M record, gives slot 5. When no module qualifies, no request is sent
                // and probing ends.
                var modules = device.ScannerModules.OrderBy(p => p.SlotNumber).ToList();
                var maxSlot = modules.Max(p => p.SlotNumber);

                while (module == null && moduleIndex <= maxSlot)
                {
                    module = modules.FirstOrDefault(p => p.SlotNumber >= moduleIndex && p.IsImRecordAvailable);
                    moduleIndex++;
                }

                if (module != null)
                {
                    var parameters = cyclicRequest.Parameters;
                    // The new request keeps the device, subslot, trace path, frame callback and
                    // data length of the current request, and takes its API and slot from the
                    // chosen module.
                    var recordParams = new RecordParameters(
                        parameters.Device,
                        module.Api,
                        module.SlotNumber,
                        parameters.Subslot,
                        (ushort)ImplicitRecord.ProfiEnergy,
                        parameters.TracePath,
                        parameters.FrameCallback,
                        parameters.DataLength,
                        false,
                        true,
                        false);
                    this.Actions.SendReadImplicitRequest(recordParams);
                }
            }
        }
    }
}
