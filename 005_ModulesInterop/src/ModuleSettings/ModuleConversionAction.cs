/*
 * Per-device action registries. The single action classes pair a device ID with a delegate. The
 * plural classes keep them in lists and, in PerformActions, run the first one whose DeviceId
 * equals the device's DeviceID. Conversion returns the delegate's transformed value wrapped in a
 * Result, or a failed Result when nothing matches. Initialization does nothing in that case and
 * also serves as parameter assignment through IParameterAssignment.
 */
using Dorroro.Domain;
using ModulesInterop.ModuleParameterAssignment.Domain;
using Velteza.Common.Base;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ModulesInterop.ModuleSettings
{
    public class ModuleConversionAction<T>
    {
        public ModuleConversionAction(uint deviceId, Func<IDevice, IModule, T, T> action)
        {
            this.DeviceId = deviceId;
            this.Action = action;
        }

        public Func<IDevice, IModule, T, T> Action { get; private set; }

        public uint DeviceId { get; private set; }
    }

    public class ModuleInitializationAction
    {
        public ModuleInitializationAction(uint deviceId, Action<IDevice, IModule> action)
        {
            this.DeviceId = deviceId;
            this.Action = action;
        }

        public Action<IDevice, IModule> Action { get; private set; }

        public uint DeviceId { get; private set; }
    }

    public class ModuleConversionActions<T>
    {
        public ModuleConversionActions()
        {
            this.InitializationActions = new List<ModuleConversionAction<T>>();
        }

        public List<ModuleConversionAction<T>> InitializationActions { get; private set; }

        public Result<T> PerformActions(IDevice device, IModule module, T originalValue)
        {
            // FirstOrDefault means that when several actions share a device ID, only the earliest
            // registered one runs.
            ModuleConversionAction<T> moduleInitializationAction = this.InitializationActions.FirstOrDefault(p => p.DeviceId == device.DeviceID);
            if (moduleInitializationAction != null)
            {
                return Result.Ok(moduleInitializationAction.Action.Invoke(device, module, originalValue));
            }
            // A failed Result instead of the original value, so the caller decides what to use
            // when no action exists for the device.
            return Result.Fail<T>("Action not found.");
        }

        public void RegisterAction(ModuleConversionAction<T> action)
        {
            // Registration does not check for an existing action with the same device ID; lookup
            // order in PerformActions settles which one applies.
            this.InitializationActions.Add(action);
        }
    }

    public class ModuleInitializationActions : IParameterAssignment
    {
        public ModuleInitializationActions()
        {
            this.InitializationActions = new List<ModuleInitializationAction>();
        }

        public List<ModuleInitializationAction> InitializationActions { get; private set; }

        public void PerformActions(IDevice device, IModule module)
        {
            ModuleInitializationAction moduleInitializationAction = this.InitializationActions.FirstOrDefault(p => p.DeviceId == device.DeviceID);
            if (moduleInitializationAction != null)
            {
                moduleInitializationAction.Action.Invoke(device, module);
            }
        }

        public void RegisterAction(ModuleInitializationAction action)
        {
            this.InitializationActions.Add(action);
        }

        public void AssignParameters(ParameterCommonData data)
        {
            // Parameter assignment maps straight onto the per-device action, taking the device and
            // module from the shared data.
            this.PerformActions(data.Device, data.Module);
        }
    }
}
