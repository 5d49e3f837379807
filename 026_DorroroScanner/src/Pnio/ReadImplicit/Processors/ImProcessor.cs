/*
 * Accepts positive implicit-read responses of the Im1 to Im4 types and does nothing with their
 * content. SendNextRequest issues the next record read. If the device supports the requested
 * record, that index is read; otherwise, for cyclic reads only, index 0xAFF0 is read from a module
 * chosen with GetSlotIndex.
 */
using Dorroro.Scanner.DataStructures;
using Dorroro.Scanner.Pnio.ReadImplicit.Domain;
using Dorroro.Scanner.Utilities.Extensions;
using PcapDotNet.Packets;
using PcapDotNet.Packets.PnioCm;
using Velteza.Scanner.Domain.Interfaces;
using System.Linq;

namespace Dorroro.Scanner.Pnio.ReadImplicit.Processors
{
    public class ImProcessor : CyclicRecordProcessor
    {
        public ImProcessor(IReadImplicitActions actions)
            : base(actions)
        {
        }

        public override bool IsValid(Packet packet)
        {
            // Unlike the other processors here, no match against a tracked cyclic request is
            // required.
            return packet.Validate(ResponseTypes.ReadImplicitIm1PositiveResponse) ||
                   packet.Validate(ResponseTypes.ReadImplicitIm2PositiveResponse) ||
                   packet.Validate(ResponseTypes.ReadImplicitIm3PositiveResponse) ||
                   packet.Validate(ResponseTypes.ReadImplicitIm4PositiveResponse);
        }

        public override void ProcessCyclicRecord(Packet packet, RequestTableEntry cyclicRequest, bool isOnDemand)
        {
        }

        /// <summary>
        /// recordSupported is a bit mask tested against device.ImData.IMSupported. For example,
        /// IMSupported 0b0110 with recordSupported 0b0010 gives 0b0010, so the read is sent. Both
        /// branches build the same parameters from the request and differ only in the send action.
        /// </summary>
        public void SendNextRequest(RequestTableEntry request, ushort recordIndex, int recordSupported, bool isOnDemand)
        {
            var device = request.Parameters.Device;
            if ((device.ImData.IMSupported & recordSupported) != 0)
            {
                if (!isOnDemand)
                {
                    var dlp = request.Parameters;
                    var pars = new RecordParameters(device, dlp.Api, dlp.Slot, dlp.Subslot, recordIndex, dlp.TracePath, dlp.FrameCallback, dlp.DataLength, false, true, false);

                    Actions.SendReadImplicitRequest(pars);
                }
                else
                {
                    var dlp = request.Parameters;
                    var pars = new RecordParameters(dlp.Device, dlp.Api, dlp.Slot, dlp.Subslot, recordIndex, dlp.TracePath, dlp.FrameCallback, dlp.DataLength, false, true, false);

                    Actions.SendOnDemandReadImplicitRequest(pars);
                }
            }
            else if (!isOnDemand && device.ScannerModules.Any())
            {
                var slotIndex = GetSlotIndex(device);

                // Takes the first module whose slot differs from GetSlotIndex's result. If every
                // module is in that slot, nothing is sent.
                var module = device.ScannerModules.FirstOrDefault(p => p.SlotNumber != slotIndex);
                if (module != null)
                {

                    var dlp = request.Parameters;
                    var pars = new RecordParameters(dlp.Device, module.Api, module.SlotNumber, dlp.Subslot, 0xAFF0,
                                                    dlp.TracePath, dlp.FrameCallback, dlp.DataLength, false, true, false);

                    Actions.SendReadImplicitRequest(pars);
                }
            }
        }

        /// <summary>
        /// Defaults to slot 0, or slot 1 when DeviceID is 786. A stored record configuration
        /// overrides both.
        /// </summary>
        public ushort GetSlotIndex(IScannerDevice device)
        {
            ushort slotIndex = (device.DeviceID == 786) ? (ushort)1 : (ushort)0;
            if (device.ScannerImRecordConfiguration != null)
            {
                slotIndex = device.ScannerImRecordConfiguration.SlotNumber;
            }
            return slotIndex;
        }

    }
}
