using Dorroro.Domain;

namespace ModulesInterop.ModuleParameterAssignment.Domain
{
    /// <summary>
    /// The device and module whose parameters are assigned.
    /// </summary>
    public class ParameterCommonData
    {
        public ParameterCommonData(IDevice device, IModule module)
        {
            Device = device;
            Module = module;
        }

        public IDevice Device { get; private set; }

        public IModule Module { get; private set; }
    }

    /// <summary>
    /// Assigns the parameters of a module before the IO check (the device-specific actions).
    /// </summary>
    public interface IParameterAssignment
    {
        void AssignParameters(ParameterCommonData data);
    }
}
