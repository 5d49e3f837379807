/*
 * Synchronises a device's module and submodule tree with a Real Identification Data record, one
 * API at a time. Modules listed in the record are matched by slot, created when absent and
 * updated. Modules of the same API that the record no longer lists are removed. The processor then
 * requests the same record for the next API in the device's API list, so each answer triggers the
 * read for the following API until the list ends.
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

    public class RealIdentificationDataProcessor : CyclicRecordProcessor
    {
        private ScannerDataManager dataManager;

        public RealIdentificationDataProcessor(ScannerDataManager dataManager, IReadImplicitActions actions)
            : base(actions)
        {
            this.dataManager = dataManager;
        }

        public override bool IsValid(Packet packet)
        {
            return packet.Validate(ResponseTypes.PNIO_CM_REAL_IDENT) && this.dataManager.ProcessorManager.ReadImplicit.ContainsCyclicRequest(packet);
        }

        public override void ProcessCyclicRecord(Packet packet, RequestTableEntry cyclicRequest, bool isOnDemand)
        {
            var realIdentDataRecord = packet.RealIdentificationDataRecord();
            var device = cyclicRequest.Parameters.Device;

            if (realIdentDataRecord != null)
            {
                foreach (var module in realIdentDataRecord.Modules)
                {
                    // select scanner module
                    var scannerModule = device.ScannerModules.FirstOrDefault(p => p.SlotNumber == module.SlotNumber);
                    if (scannerModule == null)
                    {
                        // didn't find - create new one
                        scannerModule = this.dataManager.DomainFactory.CreateModule();
                        device.AddModule(scannerModule);
                    }

                    // scan slot number
                    if (scannerModule.SlotNumber != module.SlotNumber)
                    {
                        scannerModule.SlotNumber = module.SlotNumber;
                    }

                    // scan api 
                    if (scannerModule.Api != realIdentDataRecord.Api)
                    {
                        scannerModule.Api = realIdentDataRecord.Api;
                    }

                    // scan ModuleIdent
                    if (module.ModuleIdentNumber != scannerModule.ModuleIdentNumber)
                    {
                        scannerModule.ModuleIdentNumber = module.ModuleIdentNumber;
                    }

                    // scan submodules
                    foreach (var submodule in module.Submodules)
                    {
                        // select scanner submodule
                        var scannerSubmodule =
                            scannerModule.Submodules.FirstOrDefault(p => p.SubslotNumber == submodule.SubslotNumber);
                        if (scannerSubmodule == null)
                        {
                            // didn't find - create new one
                            scannerSubmodule = this.dataManager.DomainFactory.CreateSubmodule();
                            scannerModule.AddSubmodule(scannerSubmodule);
                        }

                        // scan subslot number
                        scannerSubmodule.SubslotNumber = submodule.SubslotNumber;

                        // scan submodule 
                        scannerSubmodule.SubmoduleIdentNumber = submodule.SubmoduleIdentNumber;
                    }
                }

                // Removing missing modules
                foreach (var currentModule in device.ScannerModules.ToList())
                {
                    // Only modules whose API equals the record's API are candidates, so modules of
                    // other APIs survive a record that does not mention them. Example: a record
                    // for API A listing slots 0 and 2 removes an A module at slot 1 but keeps a B
                    // module at slot 1.
                    if (currentModule.Api == realIdentDataRecord.Api &&
                        !realIdentDataRecord.Modules.ToList().Where(p => p.SlotNumber == currentModule.SlotNumber)
                            .Any())
                    {
                        device.RemoveModule(currentModule);
                    }
                }

                // Check if we have any other APIs in the list to request Real Ident Data
                var api = device.ScannerApiEntries.FirstOrDefault(p => p.Api == realIdentDataRecord.Api);
                // If the record's API is not in the device's API list, no further request is made.
                if (api != null)
                {
                    var apiEntries = device.ScannerApiEntries.ToList();
                    var index = apiEntries.IndexOf(api) + 1;
                    // Example: with APIs A, B and C, an answer for A requests B and one for B
                    // requests C. An answer for C gives an index equal to Count, which ends the
                    // chain.
                    if (apiEntries.Count > index)
                    {
                        var nextApi = apiEntries[index];
                        var parameters = cyclicRequest.Parameters;
                        // The follow-up reuses the slot, subslot, index and data length of the
                        // current request, but passes an empty trace path and no frame callback.
                        var recordParams = new RecordParameters(
                            device,
                            nextApi.Api,
                            parameters.Slot,
                            parameters.Subslot,
                            parameters.Index,
                            string.Empty,
                            null,
                            parameters.DataLength,
                            false);
                        this.Actions.SendReadImplicitRequest(recordParams);
                    }
                }
            }
        }
    }
}
