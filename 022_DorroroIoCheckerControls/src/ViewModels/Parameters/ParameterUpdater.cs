/*
 * Rebuilds a module's parameter records and IO data when the caller picks a different virtual
 * submodule for it. Each submodule gets its parameters from the GSDML manager, and the range
 * manager assigns their allowed ranges. The records are then appended both to the submodule and to
 * the module, so the module ends up holding the combined list. IO data is looked up only for
 * submodules that returned parameters. After the loop, the topology manager gets the updated
 * module along with the device's manufacturer, device and order IDs.
 */
using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using Dorroro.Domain.Gsdml;
using Velteza.Common.Extensions;
using Velteza.Gsdml.Domain;
using Velteza.Gsdml.Domain.Interfaces;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.IoCheckerControls.ViewModels.Parameters
{
    /// <summary>
    /// Class ParameterUpdater.
    /// </summary>
    public class ParameterUpdater
    {
        /// <summary>
        /// The GSDML manager
        /// </summary>
        private IGsdmlManager gsdmlManager;
        /// <summary>
        /// The GSDML value item range manager
        /// </summary>
        private IGsdmlValueItemRangeManager gsdmlValueItemRangeManager;
        /// <summary>
        /// The topology manager
        /// </summary>
        private ITopologyManager topologyManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterUpdater"/> class.
        /// </summary>
        /// <param name="gsdmlManager">The GSDML manager.</param>
        /// <param name="gsdmlValueItemRangeManager">The GSDML value item range manager.</param>
        /// <param name="topologyManager">The topology manager.</param>
        public ParameterUpdater(IGsdmlManager gsdmlManager, IGsdmlValueItemRangeManager gsdmlValueItemRangeManager,
                                ITopologyManager topologyManager)
        {
            this.gsdmlManager = gsdmlManager;
            this.gsdmlValueItemRangeManager = gsdmlValueItemRangeManager;
            this.topologyManager = topologyManager;
        }

        /// <summary>
        /// Updates the module parameters.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="selectedModule">The selected module.</param>
        /// <param name="selectedVirtualSubmodule">The selected virtual submodule.</param>
        public void UpdateModuleParameters(IDevice device, IModule selectedModule, VirtualSubmoduleItems selectedVirtualSubmodule)
        {
            // Nothing happens when no virtual submodule is passed or when it is already the
            // selected one, so selecting the same item again does not rebuild anything.
            if (selectedVirtualSubmodule != null && selectedModule.SelectedVirtualSubmoduleItem != selectedVirtualSubmodule)
            {
                selectedModule.SelectedVirtualSubmoduleItem = selectedVirtualSubmodule;
                // This stays false while the records are rebuilt and is set back to true only
                // after the topology update at the end.
                selectedModule.IsModuleTypeSelected = false;
                selectedModule.OrderNumber = selectedVirtualSubmodule.OrderNumber;
                // The ident number is converted once here and reused by every GSDML lookup in the
                // loop.
                var moduleIdentNumber = selectedModule.ModuleIdentNumber.ConvertHexToUInt();
                // The module-level list is cleared once before the loop because every submodule's
                // records are appended to it.
                selectedModule.ConfigurationRecords.Records.Clear();
               
                foreach (var submodule in selectedModule.Submodules)
                {
                    submodule.ConfigurationRecords.Records.Clear();
                    // Example: a module with 2 submodules passes the selected virtual submodule to
                    // the lookups, while a module with 1 submodule passes a new, empty
                    // VirtualSubmoduleItems.
                    var virtualSubmodule = selectedModule.Submodules.Count > 1 ? selectedVirtualSubmodule : new VirtualSubmoduleItems();
                    // The result is cast with `as`, so a null or differently typed result skips
                    // this submodule and leaves its records cleared.
                    var configurationParameters = this.gsdmlManager.GetModuleParameters((ushort)device.ManufacturerID,
                                                                                          (ushort)device.DeviceID,
                                                                                          moduleIdentNumber,
                                                                                          (uint)submodule.SubmoduleIdentNumber,
                                                                                          selectedModule.OrderNumber,
                                                                                          virtualSubmodule) as ModuleConfigurationRecords;
                    if (configurationParameters != null)
                    {
                        // Ranges are assigned before any record is copied into the module and
                        // submodule lists.
                        this.gsdmlValueItemRangeManager.AssignModuleParameterRanges(configurationParameters);
                        foreach (var parameter in configurationParameters.Records)
                        {
                            selectedModule.ConfigurationRecords.Records.Add(parameter);
                            submodule.ConfigurationRecords.Records.Add(parameter);
                        }
                        // Each pass overwrites the module's FRecord, so it ends up holding the
                        // value from the last submodule that returned parameters.
                        selectedModule.ConfigurationRecords.FRecord = configurationParameters.FRecord;
                        submodule.ConfigurationRecords.FRecord = configurationParameters.FRecord;
                        IoData iOData = this.gsdmlManager.GetModuleIOData((ushort)device.ManufacturerID,
                            (ushort)device.DeviceID,
                            moduleIdentNumber,
                            (uint)submodule.SubmoduleIdentNumber,
                            selectedModule.OrderNumber,
                            submodule.SubslotNumber,
                            virtualSubmodule) as IoData;
                        // When the IO data lookup returns null or another type, the submodule
                        // keeps its previous IoDataInfo.
                        if (iOData != null)
                        {
                            submodule.IoDataInfo = iOData;
                        }

                        // if the module is HART module only first submodule has MOD_PARAM
                        if (selectedModule.Category == ModuleCategory.HART)
                        {
                            // For HART modules the loop stops after the first submodule that
                            // returned parameters, so any later submodules keep empty records.
                            break;
                        }
                    }

                }

                this.topologyManager.UpdateGsdmlOfModule(selectedModule, (ushort)device.ManufacturerID, (ushort)device.DeviceID, 
                                                            ((IScannerPnInterfaceBase)device).ImData.OrderID);

                // Setting this back to true marks that the rebuild and the topology update have
                // finished.
                selectedModule.IsModuleTypeSelected = true;
            }
        }
    }
}
