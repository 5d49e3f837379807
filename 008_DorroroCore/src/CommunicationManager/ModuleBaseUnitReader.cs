/*
 * Reads a record from a device and stores on the module in the read slot whether it has a white
 * base unit. The module is found by a ModuleIndex equal to Slot; when none matches, or Device is
 * not an IDevice, nothing changes. A failure sets the flag to false before raising the failure
 * event with ReadWhiteBaseUnit as the operation.
 */
namespace Dorroro.Core.CommunicationManager
{
    using System.Linq;
    using PcapDotNet.Packets.PnioCm;
    using Dorroro.Common.CommunicationManager;
    using Dorroro.Common.Events;
    using Dorroro.Domain;
    using Velteza.Scanner.Domain;
    using Velteza.Scanner.Domain.Interfaces;

    internal class ModuleBaseUnitReader : DeviceRecordReader
    {
        public ModuleBaseUnitReader(
            IDevice device, 
            int api,
            int slot,
            int subslot,
            int index,
            CommunicationTicket ticket)
        {            
            this.Device = device;
            this.Api = api;
            this.Slot = slot;
            this.Subslot = subslot;
            this.Index = index;
            this.Ticket = ticket;
            this.Callback = this.FrameCallback;
        }

        private void FrameCallback(ScannerResponse scannerResponse)
        {
            this.ReadFinished = true;
            var rpc = scannerResponse.ResponsePacket.Ethernet.IpV4.Udp.Rpc;
            PnioImplicitReadResponse valueRecord = rpc.PnioCmImplicitRead;

            var profinetDevice = this.Device as IDevice;
            if (profinetDevice != null)
            {
                var module = profinetDevice.Modules.FirstOrDefault(m => m.ModuleIndex == Slot);
                if (module != null)
                {
                    if (valueRecord.ReadResHeader.RecordDataLength != 0 &&
                        valueRecord.RecordData != null)
                    {
                        // Only a first byte of 1 sets the flag: data {1} gives true, while {0},
                        // {2} or an empty array give false.
                        if (valueRecord.RecordData.Any() &&
                            valueRecord.RecordData[0] == 1)
                        {
                            module.HasWhiteBaseUnit = true;
                        }
                        else
                        {
                            module.HasWhiteBaseUnit = false;
                        }
                    }
                    else
                    {
                        // A zero record length or null data also clears the flag, so a value from
                        // an earlier read does not persist.
                        module.HasWhiteBaseUnit = false;
                    }
                }
            }

            // The read is marked successful and finished whether or not a module was updated.
            this.ReadSuccessfuly = true;
            this.IsFinished = true;
        }

        internal override void NotifyCommunicationFailure(FailureType type)
        {
            var profinetDevice = this.Device as IDevice;
            if (profinetDevice != null)
            {
                var module = profinetDevice.Modules.FirstOrDefault(m => m.ModuleIndex == Slot);
                if (module != null)
                {
                    // Clearing the flag on failure keeps an earlier true from surviving a failed
                    // read.
                    module.HasWhiteBaseUnit = false;
                }
            }
            var args =
                new CommunicationFailureEventArgs
                    {
                        TypeOfFailure = type,
                        Device = this.Device,
                        OperationType = Operation.ReadWhiteBaseUnit,                        
                        Ticket = this.Ticket
                    };
            this.OnCommunicationFailure(args);
        }
    }
}
