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
        /// When a submodule has both inputs and outputs, or later submodules differ, the last one
        /// checked wins, with Out over In.
        /// </summary>
        public override void CreateDataRepresentation()
        {
            foreach (var submodule in Module.Module.Submodules)
            {
                if (submodule.IoDataInfo.Input.Count > 0)
                    ModuleInOut = IoTestModuleInOut.In;

                if (submodule.IoDataInfo.Output.Count > 0)
                    ModuleInOut = IoTestModuleInOut.Out;
            }
        }
    }
}
