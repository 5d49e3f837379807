/*
 * State of a module: online, offline, failed parametrization, or locked.
 */
namespace ModulesInterop
{
    public enum ModuleState
    {
        Online,
        Offline,
        ParametrizationFault,
        Locked
    }
}
