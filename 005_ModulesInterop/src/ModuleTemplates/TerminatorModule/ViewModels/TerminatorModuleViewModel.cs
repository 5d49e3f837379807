using ModulesInterop.ModuleTemplates.TerminatorModule.Views;
namespace ModulesInterop.ModuleTemplates.TerminatorModule.ViewModels
{
    public class TerminatorModuleViewModel : ModuleViewModelBase
    {
        public TerminatorModuleViewModel()
        {
        }

        public TerminatorModuleViewModel(IoCheckerModule module, IoCheckerModuleCategory category)
            : base(module, category)
        {
            CreateDataRepresentation();
        }

        /// <summary>
        /// Any submodule with outputs marks the module as output; otherwise a submodule with
        /// inputs marks it as input.
        /// </summary>
        public override void CreateDataRepresentation()
        {
            foreach (var submodule in Module.Module.Submodules)
            {
                if (submodule.IoDataInfo.Input.Count > 0 && ModuleInOut != IoTestModuleInOut.Out)
                    ModuleInOut = IoTestModuleInOut.In;

                if (submodule.IoDataInfo.Output.Count > 0)
                    ModuleInOut = IoTestModuleInOut.Out;
            }
        }
    }
}
