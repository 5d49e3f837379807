/*
 * Connects to one controller over OMS through the selected network adapter and copies its modules
 * into the controller's scanner device. It copies names, slot and subslot numbers and I&M data.
 * Then it runs its next states. A failed connection or any exception leaves the device unchanged
 * and does not stop the chain.
 */
using Dorroro.IoCheckerApplication.OmsScanner.OmsScannerStates.Domain;
using Velteza.Common.Extensions;
using Velteza.Oms.Domain;
using Velteza.Oms.Managers;
using Velteza.Scanner.Domain.Interfaces;
using Velteza.Scanner.Domain.Utils;
using System;
using System.Linq;

namespace Dorroro.IoCheckerApplication.OmsScanner.OmsScannerStates.States
{
    public class ReadCentralModulesState : CentralIoModuleState
    {
        private IScannerDevice controllerDevice;
        private IScannerInterface controllerInterface;

        public ReadCentralModulesState(IScannerDevice controllerDevice, IScannerInterface controllerInterface, ICentralIoModuleUtilities ioDataStateUtilities) : base(ioDataStateUtilities)
        {
            this.controllerDevice = controllerDevice;
            this.controllerInterface = controllerInterface;
        }
        public override void Process()
        {           
            // Every exception is caught and ignored, so an OMS or configuration error never
            // reaches the caller.
            try
            {                
                OmsSessionManager omsManager = new OmsSessionManager();
                OmsConfiguration omsConfiguration = new OmsConfiguration(this.Utilities.NetworkAdapter.DeviceDescription, this.controllerInterface.IpAddress, this.Utilities.PGPCInterfaceAlias)
                {
                    StatusAction = StatusAction
                };
                // The device's modules are rebuilt only when initialization reports success.
                if (omsManager.OnlyModulesInitialize(omsConfiguration).IsSuccess)
                {
                    this.CreateModules(omsManager);                    
                    omsManager.DisposeSession();
                }
            }
            catch (Exception)
            {
            }

            // Runs even after a failure, so the parameter update still works on whatever modules
            // the device already has.
            ProcessNextStates();
        }

        /// <summary>
        /// Status updates from the session arrive here and are discarded.
        /// </summary>
        private void StatusAction(OmsPhaseStatusArgs args)
        {
        }

        private void CreateModules(OmsSessionManager sessionManager)
        {
            foreach (OmsDevice connectedOmsDevice in sessionManager.Devices)
            {
                // An OMS device matches when any of its network parameter sets has the
                // controller's station name, compared without regard to case.
                if(connectedOmsDevice.NetworkParameters.Any(p => p.NameOfStation.Equals(this.controllerInterface.NameOfStation, StringComparison.InvariantCultureIgnoreCase)))
                {
                    // Existing modules are removed before rebuilding, so the device ends up with
                    // only what the session reports for the matching device.
                    this.controllerDevice.ClearModules();
                    foreach (OmsModule omsModule in connectedOmsDevice.Modules)
                    {
                        // This search finds modules added earlier in this same loop, so if a slot
                        // number appears twice only the first module is created.
                        var createdModule = this.controllerDevice.ScannerModules.FirstOrDefault(p => p.SlotNumber == omsModule.SlotNumber);
                        
                        // A module is created when it is in slot 1, when it has no submodules, or
                        // when its first submodule's I&M data has an order number. A slot-3 module
                        // whose first submodule has no I&M data is skipped.
                        var shouldCreateModule = omsModule.SlotNumber == 1 || !omsModule.Submodules.Any() || !string.IsNullOrEmpty(omsModule.Submodules.FirstOrDefault().ImData?.OrderNumber);
                        if (createdModule is null && shouldCreateModule)
                        {
                            var newModule = CreateModule(omsModule);
                            foreach(OmsSubmodule omsSubmodule in omsModule.Submodules)
                            {
                                CreateSubmodule(newModule, omsSubmodule);
                                // The I&M data is stored on the module, not the submodule, so when
                                // several submodules carry it, the last one wins.
                                if(omsSubmodule.ImData != null)
                                {
                                    CreateImData(newModule, omsSubmodule);
                                }
                            }
                        }
                    }
                }                
            }
        }

        private IScannerModule CreateModule(OmsModule omsModule)
        {
            var newModule = this.Utilities.DomainFactory.CreateModule();
            newModule.Name = omsModule.Name;            
            // The slot number is narrowed to ushort, as are the subslot numbers below.
            newModule.SlotNumber = (ushort)omsModule.SlotNumber;
            newModule.HasWhiteBaseUnit = omsModule.HasWhiteBaseUnit;
            this.controllerDevice.AddModule(newModule);
            return newModule;
        }
        private void CreateSubmodule(IScannerModule newModule, OmsSubmodule omsSubmodule)
        {
            var newSubmodule = this.Utilities.DomainFactory.CreateSubmodule();
            newSubmodule.Name = omsSubmodule.Name;            
            newSubmodule.SubslotNumber = (ushort)omsSubmodule.SubslotNumber;
            newModule.AddSubmodule(newSubmodule);
        }
        private void CreateImData(IScannerModule newModule, OmsSubmodule omsSubmodule)
        {
            // The numeric I&M fields are stored as text; the vendor ID is formatted with
            // ConvertToHex4.
            var newImDaten = this.Utilities.DomainFactory.CreateImData();            
            newImDaten.HardwareRevision = omsSubmodule.ImData.HardwareRevision;
            newImDaten.IMSupported = omsSubmodule.ImData.ImSupported;
            newImDaten.IMVersion = omsSubmodule.ImData.ImVersion;
            newImDaten.OrderID = omsSubmodule.ImData.OrderNumber;
            newImDaten.ProfileID = omsSubmodule.ImData.ProfileId.ToString();
            newImDaten.ProfileDetails = omsSubmodule.ImData.ProfileSpecificType.ToString();
            newImDaten.RevisionCounter = omsSubmodule.ImData.RevisionCounter.ToString();
            newImDaten.SerialNumber = omsSubmodule.ImData.SerialNumber;
            newImDaten.SoftwareRevision = omsSubmodule.ImData.SoftwareRevision;
            newImDaten.ManufacturerID = omsSubmodule.ImData.VendorId.ConvertToHex4(true);
            newModule.ImData = newImDaten;
        }       
    }
}
