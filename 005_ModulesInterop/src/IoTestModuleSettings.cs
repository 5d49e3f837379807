using System;
using System.Collections.Generic;
using Dorroro.Domain;
using ModulesInterop.ModuleSettings;

namespace ModulesInterop
{
    /// <summary>
    /// Provides settings for IO-Tester modules (like for Temperature or Thermometer module - RTD)
    /// </summary>
    public class IoTestModuleSettings : IIoTestModuleSettings
    {
        /// <summary>
        /// All collections are created here, so registration methods can be called immediately
        /// without null checks.
        /// </summary>
        public IoTestModuleSettings()
        {
            RecordsForAllModules = new List<ushort>();
            SubmoduleInitializationActions = new ModuleInitializationActions();
            ParameterInitializationActions = new ModuleInitializationActions();
            DiagnosticsChannelNumberActions = new ModuleConversionActions<int>();
        }

        /// <summary>
        /// Gets or sets the indexes of records for all modules.
        /// </summary>
        /// <value>The indexes.</value>
        public List<UInt16> RecordsForAllModules { get; set; }

        /// <summary>
        /// Gets or sets the submodule initialization actions.
        /// </summary>
        /// <value>The submodule initialization actions.</value>
        public ModuleInitializationActions SubmoduleInitializationActions { get; set; }

        /// <summary>
        /// Gets or sets the parameter initialization actions.
        /// </summary>
        /// <value>The parameter initialization actions.</value>
        public ModuleInitializationActions ParameterInitializationActions { get; set; }

        public ModuleParameterAssignment.Domain.IParameterAssignment ParameterInitialization => ParameterInitializationActions;

        /// <summary>
        /// Gets or sets the diagnostics channel number actions.
        /// </summary>
        /// <value>The diagnostics channel number actions.</value>
        public ModuleConversionActions<int> DiagnosticsChannelNumberActions { get; set; }

        /// <summary>
        /// Registers records for all modules.
        /// </summary>
        /// <param name="recordIndex">Record's  recordIndex.</param>
        public void RegisterRecordsForAllModules(UInt16 recordIndex)
        {
            // Each record index is registered at most once. Duplicates are ignored, and insertion
            // order is kept.
            if (!RecordsForAllModules.Contains(recordIndex))
            {
                RecordsForAllModules.Add(recordIndex);
            }
        }

        /// <summary>
        /// Registers the submodule initialization action.
        /// </summary>
        /// <param name="deviceId">The device id.</param>
        /// <param name="initAction">The init action.</param>
        public void RegisterSubmoduleInitializationAction(UInt16 deviceId, Action<IDevice, IModule> initAction)
        {
            // Actions are keyed by device Id. How duplicate Ids are handled depends on
            // RegisterAction.
            var moduleInitAction = new ModuleInitializationAction(deviceId, initAction);
            SubmoduleInitializationActions.RegisterAction(moduleInitAction);
        }

        /// <summary>
        /// Registers the parameter initialization action.
        /// </summary>
        /// <param name="deviceId">The device id.</param>
        /// <param name="initAction">The init action.</param>
        public void RegisterParameterInitializationAction(UInt16 deviceId, Action<IDevice, IModule> initAction)
        {
            var moduleInitAction = new ModuleInitializationAction(deviceId, initAction);
            ParameterInitializationActions.RegisterAction(moduleInitAction);
        }

        /// <summary>
        /// Registers the diagnostics channel number actions.
        /// </summary>
        /// <param name="deviceId">The device id.</param>
        /// <param name="conversionAction">The conversion action.</param>
        public void RegisterDiagnosticsChannelNumberActions(UInt16 deviceId, Func<IDevice, IModule, int, int> conversionAction)
        {
            // The function receives device, module and a channel number and returns a converted
            // channel number for diagnostics.
            var moduleInitAction = new ModuleConversionAction<int>(deviceId, conversionAction);
            DiagnosticsChannelNumberActions.RegisterAction(moduleInitAction);
        }
    }
}
