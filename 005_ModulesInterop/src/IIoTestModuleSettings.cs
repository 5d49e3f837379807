/*
 * Settings the IO test applies to modules. They hold record indexes that apply to all modules,
 * plus actions registered per device ID. The actions initialize submodules, initialize parameters,
 * or convert diagnostics channel numbers. Each Register method takes a device ID together with the
 * action for that device.
 */
using System;
using System.Collections.Generic;

using Dorroro.Domain;


namespace ModulesInterop
{
    public interface IIoTestModuleSettings
    {
        List<ushort> RecordsForAllModules { get; set; }
        ModuleSettings.ModuleInitializationActions SubmoduleInitializationActions { get; set; }
        ModuleSettings.ModuleInitializationActions ParameterInitializationActions { get; set; }
        /// <summary>
        /// The parameter initialization actions, as the parameter assignment calls them.
        /// </summary>
        ModuleParameterAssignment.Domain.IParameterAssignment ParameterInitialization { get; }
        ModuleSettings.ModuleConversionActions<Int32> DiagnosticsChannelNumberActions { get; set; }


        void RegisterRecordsForAllModules(ushort recordIndex);
        void RegisterSubmoduleInitializationAction(ushort deviceId, Action<IDevice, IModule> initAction);
        void RegisterParameterInitializationAction(ushort deviceId, Action<IDevice, IModule> initAction);
        /// <summary>
        /// The Func receives the device, the module and a channel number, and returns the converted
        /// Int32 number.
        /// </summary>
        void RegisterDiagnosticsChannelNumberActions(ushort deviceId, Func<IDevice, IModule, Int32, Int32> conversionAction);
    }
}
