/*
 * Uses an Im0 filter-data implicit-read response to record which APIs and slots of a device carry
 * Im records. Each API in the submodule section that the device lacks is added as an API entry.
 * Each listed slot is matched to a device module by slot number, created if missing, given that
 * API and flagged IsImRecordAvailable. Separately, the first API, module and submodule of the
 * device section set the device's record configuration when none exists.
 */
using Dorroro.Scanner.DataStructures;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Pnio.ReadImplicit.Domain;
using Dorroro.Scanner.Utilities.Extensions;
using PcapDotNet.Packets;
using PcapDotNet.Packets.PnioCm;
using Velteza.Scanner.Domain.Interfaces;
using System.Linq;

namespace Dorroro.Scanner.Pnio.ReadImplicit.Processors
{
    public class Im0FilterDataProcessor : CyclicRecordProcessor
    {
        /// <summary>
        /// Supplies request matching and the domain factory that creates API entries, modules and
        /// the record configuration.
        /// </summary>
        private ScannerDataManager dataManager;
        public Im0FilterDataProcessor(ScannerDataManager dataManager, IReadImplicitActions actions)
            : base(actions)
        {
            this.dataManager = dataManager;
        }

        public override bool IsValid(Packet packet)
        {
            // Requires a positive implicit-read response that matches a tracked cyclic request.
            return packet.Validate(ResponseTypes.ReadImplicitPositiveResponse) && 
                this.dataManager.ProcessorManager.ReadImplicit.ContainsCyclicRequest(packet);
        }

        public override void ProcessCyclicRecord(Packet packet, RequestTableEntry cyclicRequest, bool isOnDemand)
        {
            var im0FilterData = packet.Im0FilterDataRecord();
            var device = cyclicRequest.Parameters.Device;
            // The record or its submodule section may be missing; then only the device-section
            // step below can still apply.
            if ((im0FilterData != null) && (im0FilterData.Im0FilterDataSubmodule != null))
            {
                foreach (var submoduleApi in im0FilterData.Im0FilterDataSubmodule.Apis)
                {
                    if (!device.ScannerApiEntries.Any(p => p.Api == submoduleApi.Api))
                    {
                        var scannerApi = this.dataManager.DomainFactory.CreateApiEntry();
                        scannerApi.Api = submoduleApi.Api;
                        device.AddApiEntry(scannerApi);
                    }
                    foreach (var scannerSlot in submoduleApi.Modules)
                    {
                        // Modules are keyed by slot number alone, so a slot reported under a
                        // second API moves that module to the later API.
                        var module = device.ScannerModules.FirstOrDefault(p => p.SlotNumber == scannerSlot.SlotNumber);
                        if (module == null)
                        {
                            module = this.dataManager.DomainFactory.CreateModule();
                            device.AddModule(module);
                        }
                        // A newly created module receives its slot and API through these
                        // comparisons, which replace whatever values the factory gave it.
                        if (module.SlotNumber != scannerSlot.SlotNumber)
                        {
                            module.SlotNumber = scannerSlot.SlotNumber;
                        }
                        if (module.Api != submoduleApi.Api)
                        {
                            module.Api = submoduleApi.Api;
                        }
                        module.IsImRecordAvailable = true;
                    }
                }
            }
            // Set only while no configuration exists, so later responses do not replace it. A
            // missing API, module or submodule at any depth leaves it null.
            if (device.ScannerImRecordConfiguration == null && im0FilterData != null && im0FilterData.Im0FilterDataDevice != null)
            {
                var firstApi = im0FilterData.Im0FilterDataDevice.Apis.FirstOrDefault();
                if (firstApi != null)
                {
                    var firstModule = firstApi.Modules.FirstOrDefault();
                    if (firstModule != null)
                    {
                        var firstSubmodule = firstModule.Submodules.FirstOrDefault();
                        if (firstSubmodule != null)
                        {
                            device.ScannerImRecordConfiguration = this.dataManager.DomainFactory.CreateImRecordConfiguration();
                            device.ScannerImRecordConfiguration.SlotNumber = firstModule.SlotNumber;
                            device.ScannerImRecordConfiguration.SubslotNumber = firstSubmodule.SubslotNumber;
                        }
                    }
                }
            }
        }
    }
}
