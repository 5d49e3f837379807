/*
 * Reads a fixed record (index 0xF821) from a scanner device and merges the API numbers it lists
 * into the device's API entries. The constructor takes slot and subslot from the device's
 * IM-record configuration when there is one, else from built-in defaults, and installs
 * FrameCallback as the response handler. FrameCallback parses the reply with ApiDataRecord, adds
 * each API the device does not already list, marks the read finished and successful, then raises
 * CommunicationFinished. Both notification methods raise their events only when Device is an
 * IDevice and tag them as Operation.ReadModuleImRecord.
 */
using System;
using System.Linq;
using Dorroro.Common.CommunicationManager;
using Dorroro.Common.Events;
using Dorroro.Domain;
using Dorroro.Scanner.Utilities.Extensions;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Core.CommunicationManager
{
    public class DeviceApiReader : DeviceRecordReader
    {
        public DeviceApiReader(IDevice device, CommunicationTicket ticket)
        {
            Device = device;
            Api = 0;
            // Device is cast to IScannerDevice for the slot and subslot lookups, so a device that
            // does not implement it throws InvalidCastException here.
            Slot = GetSlotIndex((IScannerDevice)Device);
            Subslot = GetSubslotIndex((IScannerDevice)Device);
            Index = 0xF821;
            Ticket = ticket;
            Callback = FrameCallback;
        }
        private void FrameCallback(ScannerResponse scannerResponse)
        {
            ReadFinished = true;
            IDevice deviceInterface = null;

            if (Device is IDevice)
                deviceInterface = Device as IDevice;

            // A null result from ApiDataRecord skips the merge, but the read is still reported as
            // successful below.
            var packet = scannerResponse.ResponsePacket.ApiDataRecord();

            if (deviceInterface != null)
            {
                if (packet != null)
                    foreach (var api in packet.Apis)
                    {
                        // Only APIs not already listed are added; for example, existing entries
                        // {0} and received Apis {0, 1} add one entry, for API 1.
                        if (!deviceInterface.ScannerApiEntries.Any(p => p.Api == api))
                        {
                            var ent = new ApiEntry() { Api = api };
                            deviceInterface.AddApiEntry(ent);
                        }
                    }

            }

            // The flags are set before the event is raised so handlers already see the read as
            // finished and successful.
            ReadSuccessfuly = true;
            IsFinished = true;
            NotifyCommunicationFinished(scannerResponse);
        }


        internal override void NotifyCommunicationFailure(FailureType type)
        {
            IDevice deviceInterface = null;

            if (Device is IDevice)
                deviceInterface = Device as IDevice;

            if (deviceInterface != null)
            {
                // Besides raising the failure event, a failed read marks the module whose
                // ModuleIndex equals Slot as not supporting IM records; with no matching module
                // only the event is raised.
                var module = deviceInterface.Modules.FirstOrDefault(m => m.ModuleIndex == Slot);
                if (module != null)
                {
                    module.IsImRecordSupported = false;
                }
                var args = new CommunicationFailureEventArgs();
                args.TypeOfFailure = type;
                args.Device = Device;
                args.OperationType = Operation.ReadModuleImRecord;
                args.Ticket = Ticket;
                OnCommunicationFailure(args);
            }
        }

        internal override void NotifyCommunicationFinished(ScannerResponse scannerResponse)
        {
            IDevice deviceInterface = null;

            if (Device is IDevice)
                deviceInterface = Device as IDevice;

            if (deviceInterface != null)
            {
                var args = new CommunicationFinishedEventArgs();
                args.Device = Device;
                args.OperationType = Operation.ReadModuleImRecord;
                args.Response = scannerResponse;
                args.Ticket = Ticket;
                OnCommunicationFinished(args);
            }
        }

        private ushort GetSlotIndex(IScannerDevice device)
        {
            // The default slot is 1 for DeviceID 0x0312 and 0 otherwise, and a configured
            // SlotNumber replaces it: DeviceID 0x0312 with SlotNumber 3 gives 3.
            ushort result = device.DeviceID == 0x0312 ? (ushort) 1 : (ushort) 0;
            
            if (device.ScannerImRecordConfiguration != null)
            {
                result = device.ScannerImRecordConfiguration.SlotNumber;
            }
            return result;
        }

        private ushort GetSubslotIndex(IScannerDevice device)
        {
            // The subslot is 1 unless the IM-record configuration supplies SubslotNumber.
            ushort result = 0x1;

            if (device.ScannerImRecordConfiguration != null)
            {
                result = device.ScannerImRecordConfiguration.SubslotNumber;
            }
            return result;
        }
    }
}
