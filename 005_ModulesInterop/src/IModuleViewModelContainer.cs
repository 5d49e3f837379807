/*
 * Pairs a module view model with a device ID, a module name and a selection flag.
 */
using Dorroro.Domain;


namespace ModulesInterop
{
    public interface IModuleViewModelContainer
    {
        int DeviceID { get; set; }
        string ModuleName { get; set; }
        IModuleViewModel ModuleDataContext { get; set; }
        bool IsSelected { get; set; }
    }
}
