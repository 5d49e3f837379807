/*
 * Fills in the modules of one controller from GSDML data looked up by each module's order number.
 * For each module it takes the first GSDML module that has submodules and passes the IO-Link name
 * filter. It copies that module's name, ident number, description, image, fail-safe flag and
 * category. Every submodule of the module is then updated from that GSDML module's first
 * submodule. Modules without an order number, or without a matching GSDML device, are left
 * unchanged.
 */
using Dorroro.Domain;
using Dorroro.Domain.TopologyUtils;
using Dorroro.Gsdml;
using Dorroro.Gsdml.Extensions;
using Dorroro.Gsdml.Interfaces;
using Dorroro.IoCheckerApplication.OmsScanner.OmsScannerStates.Domain;
using Velteza.Scanner.Domain.Utils;
using System;
using System.Linq;

namespace Dorroro.IoCheckerApplication.OmsScanner.OmsScannerStates.States
{
    public class UpdateModuleParametersState : CentralIoModuleState
    {
        private IDevice controllerDevice;
        private IGsdmlManager gsdmlManager;

        public UpdateModuleParametersState(IDevice controllerDevice, IGsdmlManager gsdmlManager, ICentralIoModuleUtilities ioDataStateUtilities) 
            :base(ioDataStateUtilities)
        {
            this.controllerDevice = controllerDevice;
            this.gsdmlManager = gsdmlManager;
        }     

        public override void Process()
        {            
            this.LoadParameters();            
            ProcessNextStates();
        }

        private void LoadParameters()
        {
            foreach(IModule module in this.controllerDevice.Modules)
            {
                // Modules without an order number cannot be looked up and are skipped.
                if (string.IsNullOrEmpty(module.OrderNumber))
                    continue;
                var gsdmlModules = gsdmlManager.GetAllModules(module.OrderNumber);
                var device = gsdmlManager.GetGsdmlDevice(module.OrderNumber);
                // The module is skipped when no GSDML device is found, even if module entries were
                // found.
                if (device == null) continue;
                var vendorId = device.VendorId;
                var deviceId = device.DeviceId;

                // Candidates are taken in list order. A name without "IO-Link" passes, and a name
                // containing "IO-Link" passes only if it also contains "32". So "IO-Link 8" is
                // rejected, "IO-Link 32" is accepted and "DI 16" is accepted.
                var gsdmlModule = gsdmlModules.FirstOrDefault(p => p.Submodules.Any() && ((p.Name.Contains("IO-Link") && p.Name.Contains("32")) || !p.Name.Contains("IO-Link")));
              
                if(gsdmlModule != null)
                {
                    UpdateModule(module, gsdmlModule);
                    if (module.Submodules.Any())
                    {
                        foreach(var submodule in module.Submodules)
                        {
                            // Every submodule gets the same first GSDML submodule, whatever its
                            // subslot number.
                            var gsdmlSubmodule = gsdmlModule.Submodules.FirstOrDefault();
                            if (gsdmlSubmodule != null)
                            {
                                UpdateSubmodule(submodule, gsdmlSubmodule);
                            }                            
                        }
                    }                    
                }
            }
        }
        private static void UpdateModule(IModule module, IGsdmlModule gsdmlModule)
        {           
            module.ModuleName = gsdmlModule.Name;            
            module.ModuleIdentNumber = gsdmlModule.ModuleIdentNumber;
            module.ModuleDesc = gsdmlModule.InfoText;
            module.ModuleImage = gsdmlModule.ModuleImage;
            module.IsFailSafe = gsdmlModule.IsFailSafe;
            // Configuration records are cleared, so records from an earlier module definition do
            // not remain attached.
            module.ConfigurationRecords.Records.Clear();
            module.SetModuleCategory(gsdmlModule.CategoryId, gsdmlModule.SubCategoryId, gsdmlModule.NameId);            
        }
        private static void UpdateSubmodule(Submodule submodule, SubmoduleGsdml gsdmlSubmodule)
        {
            submodule.Name = gsdmlSubmodule.Name;
            // The GSDML ident number is text; ParseHexToIntNumber turns it into the integer stored
            // on the submodule.
            submodule.SubmoduleIdentNumber = gsdmlSubmodule.SubmoduleIdentNumber.ParseHexToIntNumber();
        }

    }
}
