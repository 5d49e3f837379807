/*
 * Reads a record from a device and merges the module layout it reports into the device's module
 * list. When a response arrives, FrameCallback applies the record through RefreshModules and then
 * raises the finished event with RefreshModules as the operation. Modules are matched by slot
 * number and submodules by subslot number. Entries that are missing are added and existing ones
 * are updated in place. Modules under the record's API that the record no longer lists are
 * removed.
 */
namespace Dorroro.Core.CommunicationManager
{
    using System.Linq;
    using Dorroro.Common.CommunicationManager;
    using Dorroro.Common.Events;
    using Dorroro.Domain;
    using Velteza.Scanner.Domain;
    using Velteza.Scanner.Domain.Interfaces;

    internal class DeviceModulesReader : DeviceRecordReader
    {
        public DeviceModulesReader(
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
            // When Device is not an IDevice, the module list is left untouched, but the read is
            // still marked successful and finished.
            var profinetDevice = this.Device as IDevice;
            if (profinetDevice != null)
            {
                RefreshModules(scannerResponse, profinetDevice);
            }
            this.ReadSuccessfuly = true;
            this.IsFinished = true;
            this.NotifyCommunicationFinished(scannerResponse);
        }

        internal override void NotifyCommunicationFailure(FailureType type)
        {
            var args =
                new CommunicationFailureEventArgs
                    {
                        TypeOfFailure = type,
                        Device = this.Device,                        
                        OperationType = Operation.RefreshModules,
                        Ticket = this.Ticket
                    };
            this.OnCommunicationFailure(args);
        }

        internal override void NotifyCommunicationFinished(ScannerResponse scannerResponse)
        {
            var args = new CommunicationFinishedEventArgs
                           {
                               OperationType = Operation.RefreshModules, 
                               Response = scannerResponse, 
                               Ticket = this.Ticket
                           };
            this.OnCommunicationFinished(args);
        }

        private void RefreshModules(ScannerResponse scannerResponse, IDevice device)
        {
            var devicesModules = scannerResponse.ResponsePacket.Ethernet.IpV4.Udp.Rpc.PnioCmImplicitRead;
            var identRecord = devicesModules.RealIdentificationDataRecord;
            // When the response carries no identification record, the device's modules stay as
            // they were.
            if (identRecord != null)
            {
                foreach (var module in identRecord.Modules)
                {
                    // The match is by slot number only, so a module already in that slot is reused
                    // whatever its API, and its API is then overwritten with the record's.
                    var currentModule = device.ScannerModules.FirstOrDefault(p => p.SlotNumber == module.SlotNumber);
                    if (currentModule == null)
                    {
                        // A new module is added to the device before its slot is set; the slot
                        // assignment below fills it in.
                        currentModule = new Module();
                        device.AddModule(currentModule);
                    }

                    if (currentModule.SlotNumber != module.SlotNumber)
                    {
                        currentModule.SlotNumber = module.SlotNumber;
                    }

                    if (currentModule.Api != identRecord.Api)
                    {
                        currentModule.Api = identRecord.Api;
                    }

                    if (module.ModuleIdentNumber != currentModule.ModuleIdentNumber)
                    {
                        currentModule.ModuleIdentNumber = module.ModuleIdentNumber;
                    }

                    foreach (var submodule in module.Submodules)
                    {
                        // Submodules are added or updated by subslot number; submodules that the
                        // record no longer lists are kept.
                        var currentSubmodule = currentModule.Submodules.FirstOrDefault(p => p.SubslotNumber == submodule.SubslotNumber);
                        if (currentSubmodule == null)
                        {
                            currentSubmodule = new Submodule();
                            currentModule.AddSubmodule(currentSubmodule);
                        }
                        
                        currentSubmodule.SubslotNumber = submodule.SubslotNumber;
                        currentSubmodule.SubmoduleIdentNumber = submodule.SubmoduleIdentNumber;
                    }
                }

                // The list is copied because modules are removed while it is walked. Only modules
                // under the record's API can be removed. For example, with slots 0, 1 and 2 under
                // that API and a record listing 0 and 2, slot 1 is removed, while modules of other
                // APIs stay.
                var modulesCopy = device.ScannerModules.ToList();
                foreach (var currentModule in modulesCopy)
                {
                    if (currentModule.Api == identRecord.Api &&                     
                        !identRecord.Modules.ToList().Where(p => p.SlotNumber == currentModule.SlotNumber).Any())
                    {
                        device.RemoveModule(currentModule);
                    }
                }
            }
        }
    }
}
