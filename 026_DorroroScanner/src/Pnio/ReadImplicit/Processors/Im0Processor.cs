/*
 * Handles IM0 read-implicit responses as one link of the processor chain. A response for the
 * device's own slot fills the device's IM data and, when the device has an IM record configuration
 * or modules, asks for the IM1 record next; a response for any other slot fills that module's IM
 * data and then requests IM0 from the next module with a higher slot, so modules are read one
 * after another until none is left. Both paths take the device from the matching request table
 * entry.
 */
using System.Linq;
using PcapDotNet.Packets;
using PcapDotNet.Packets.PnioCm;
using Dorroro.Scanner.DataStructures;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Pnio.ReadImplicit.Domain;
using Velteza.Scanner.Domain.Interfaces;
using Velteza.Scanner.Domain.Utils;
using Dorroro.Scanner.Utilities.Extensions;

namespace Dorroro.Scanner.Pnio.ReadImplicit.Processors
{
    public class Im0Processor : ImProcessor
    {
        private readonly ScannerDataManager dataManager;

        public Im0Processor(ScannerDataManager dataManager, IReadImplicitActions actions)
            : base(actions)
        {
            this.dataManager = dataManager;
        }

        public override bool IsValid(Packet packet)
        {
            // Both checks must pass; other packets, or IM0 responses without a matching cyclic
            // request, move on to Im1Processor.
            return packet.Validate(ResponseTypes.ImRecord0Response) && dataManager.ProcessorManager.ReadImplicit.ContainsCyclicRequest(packet);
        }

        public override void ProcessCyclicRecord(Packet packet, RequestTableEntry cyclicRequest, bool isOnDemand)
        {
            // If the packet carries no implicit read response nothing happens, and the packet is
            // not passed further down the chain either.
            PnioImplicitReadResponse implicitResponse = packet.RpcDatagram().PnioCmImplicitRead;
            IScannerDevice device = cyclicRequest.Parameters.Device;
            if (implicitResponse != null)
            {
                ushort moduleIndex = GetSlotIndex(device);
                // A slot number equal to the device's IM slot index marks a record about the
                // device itself; every other slot is treated as a module.
                if (implicitResponse.ReadResHeader.SlotNumber == moduleIndex)
                {
                    // Request for device
                    ProcessDeviceIm0Record(packet, cyclicRequest, isOnDemand);
                }
                else
                {
                    // Request for module
                    ProcessModuleIm0Record(packet, cyclicRequest);
                }
            }
        }

        /// <summary>
        /// Send read request to module if module is available
        /// else send next IM record read request
        /// </summary>
        /// <param name="packet">Im0 response packet</param>
        /// <param name="request">Device that gets updated</param>
        /// <param name="isOnDemand">if true this is onDemand Communication</param>
        private void ProcessDeviceIm0Record(Packet packet, RequestTableEntry request, bool isOnDemand)
        {
            Im0Record im0Record = packet.Im0Record();
            IScannerDevice device = request.Parameters.Device;
            if (im0Record != null)
            {
                // The vendor ID is stored twice: as a hex string in ImData and as its raw value in
                // ManufacturerID.
                device.ImData.ManufacturerID = HexExtension.ConvertToHex4(im0Record.VendorId, true);
                device.ManufacturerID = im0Record.VendorId;
                device.ImData.OrderID = im0Record.OrderId;
                device.ImData.SerialNumber = im0Record.SerialNumber;
                device.ImData.SoftwareRevision = im0Record.SwRevision;
                device.ImData.HardwareRevision = im0Record.HardwareRevision;
                device.ImData.RevisionCounter = HexExtension.ConvertToHex4(im0Record.RevisionCounter, true);
                device.ImData.ProfileID = HexExtension.ConvertToHex4(im0Record.ProfileId, true);
                device.ImData.IMVersion = im0Record.ImVersion;
                device.ImData.ProfileDetails = im0Record.ProfileSpecificType.ToString();
                device.ImData.IMSupported = im0Record.ImSupported;

                // The module sitting in the device's own IM slot receives the same ImData the
                // device just filled, so it needs no separate IM0 read.
                if (device.ScannerModules.Any())
                {
                    ushort moduleIndex = GetSlotIndex(device);
                    var module = device.ScannerModules.FirstOrDefault(p => p.SlotNumber == moduleIndex);
                    if (module != null)
                    {
                        module.ImData = device.ImData;
                    }
                }

                // send next read request only for device
                if (device.ScannerImRecordConfiguration != null || device.ScannerModules.Any())
                {
                    this.SendNextRequest(request, ResponseTypes.ImRecord1Response, 2, isOnDemand);
                }
            }
        }

        /// <summary>
        /// Process Im0 record for device modules
        /// </summary>
        /// <param name="packet">Im0 response packet</param>
        /// <param name="request">Device that gets updated</param>
        private void ProcessModuleIm0Record(Packet packet, RequestTableEntry request)
        {
            // The slot number in this response selects which module the record belongs to.
            PnioImplicitReadResponse im0ImplicitReadResponse = packet.PnioCmImplicitRead();
            IScannerDevice device = request.Parameters.Device;

            ushort imSlotIndex = GetSlotIndex(device);

            // If no module has the response's slot, nextModule stays null and the module walk
            // stops without another request.
            var module = device.ScannerModules.FirstOrDefault(m => m.SlotNumber == im0ImplicitReadResponse.ReadResHeader.SlotNumber);
            IScannerModule nextModule = null;

            if (module != null)
            {
                // Create or update IM0 data
                if (im0ImplicitReadResponse.ReadResHeader.RecordDataLength != 0u)
                {
                    Im0Record im0Record = im0ImplicitReadResponse.Im0Record;
                    if (im0Record != null)
                    {
                        // Existing module IM data is updated in place; a new object comes from the
                        // domain factory only when the module has none.
                        var im0Data = module.ImData ?? this.dataManager.DomainFactory.CreateImData();

                        im0Data.OrderID = im0Record.OrderId;
                        im0Data.SerialNumber = im0Record.SerialNumber;
                        im0Data.HardwareRevision = im0Record.HardwareRevision;
                        im0Data.SoftwareRevision = im0Record.SwRevision;
                        im0Data.IMVersion = im0Record.ImVersion;
                        im0Data.ManufacturerID = HexExtension.ConvertToHex4(im0Record.VendorId, true);
                        im0Data.RevisionCounter = HexExtension.ConvertToHex4(im0Record.RevisionCounter, true);
                        im0Data.ProfileID = HexExtension.ConvertToHex4(im0Record.ProfileId, true);
                        im0Data.ProfileDetails = im0Record.ProfileSpecificType.ToString();
                        module.ImData = im0Data;
                    }
                }
                else
                {
                    module.IsImRecordSupported = false;
                }

                // search for module that supports IM0
                ushort moduleIndex = module.SlotNumber;
                moduleIndex++;
                var filteredModules = device.ScannerModules.OrderBy(p => p.SlotNumber).ToList();
                // The list cannot be empty here because module was found in it, so Max does not
                // throw.
                ushort maxModuleSlotNumber = filteredModules.Max(p => p.SlotNumber);
                while (nextModule == null && moduleIndex <= maxModuleSlotNumber)
                {
                    // Picks the lowest slot at or above moduleIndex that is IM-available and is
                    // not the device's IM slot; with modules in slots 1, 2 and 5 where only slot 5
                    // is available, a response for slot 1 selects slot 5.
                    nextModule = filteredModules.FirstOrDefault(p => p.SlotNumber >= moduleIndex && p.IsImRecordAvailable && imSlotIndex != p.SlotNumber);
                    moduleIndex++;
                }
            }

            if (nextModule != null)
            {
                // Carries the device, subslot, trace path, frame callback and data length over
                // from the current request, changing only the API, slot and record index to those
                // for the next module's IM0 read.
                RecordParameters moduleParameters = new RecordParameters(request.Parameters.Device, nextModule.Api, nextModule.SlotNumber, request.Parameters.Subslot, (ushort)ProfinetRecordIndex.Im0Data, request.Parameters.TracePath, request.Parameters.FrameCallback, request.Parameters.DataLength, false, true, false, "");
                this.Actions.SendReadImplicitRequest(moduleParameters);
            }
        }
    }
}
