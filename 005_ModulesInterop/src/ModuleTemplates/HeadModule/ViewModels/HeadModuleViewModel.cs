namespace ModulesInterop.ModuleTemplates.HeadModule.ViewModels
{
    /// <summary>
    /// View model for a head (interface) module: it carries no IO data, so it is not expanded.
    /// </summary>
    public class HeadModuleViewModel : ModuleViewModelBase
    {
        public HeadModuleViewModel()
        {
        }

        public HeadModuleViewModel(IoCheckerModule module, IoCheckerModuleCategory category)
            : base(module, category)
        {
            CreateDataRepresentation();
        }

        public override void CreateDataRepresentation()
        {
            IsExpandable = false;
            ModuleInOut = IoTestModuleInOut.None;
        }
    }
}
