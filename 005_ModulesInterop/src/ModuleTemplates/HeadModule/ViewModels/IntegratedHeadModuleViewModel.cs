using Dorroro.Gui.Common.ViewModels;

namespace ModulesInterop.ModuleTemplates.HeadModule.ViewModels
{
    /// <summary>
    /// The head part that a module view shows beside its own data, for the module it belongs to.
    /// </summary>
    public class IntegratedHeadModuleViewModel : ViewModelBase
    {
        public IntegratedHeadModuleViewModel(IoCheckerModule module)
        {
            Module = module;
        }

        public IoCheckerModule Module { get; private set; }
    }
}
