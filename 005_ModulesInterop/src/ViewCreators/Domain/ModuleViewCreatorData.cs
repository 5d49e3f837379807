using System.Collections.Generic;

namespace ModulesInterop.ViewCreators.Domain
{
    /// <summary>
    /// What a view is created from: the device ID that selects the device view module, the module,
    /// and the station's other modules (filled for one-module devices only).
    /// </summary>
    public class ModuleViewCreatorData
    {
        public ModuleViewCreatorData(int deviceId, IoCheckerModule module, List<IoCheckerModule> modules)
        {
            this.DeviceId = deviceId;
            this.Module = module;
            this.Modules = modules;
        }

        public int DeviceId { get; }

        public IoCheckerModule Module { get; }

        public List<IoCheckerModule> Modules { get; }
    }
}
