using Dorroro.Domain;

namespace ModulesInterop.ModuleTemplates.UnknownModule.ViewModels
{
  public class UnknownModuleViewModel : ModuleViewModelBase
  {
    /// <summary>
    /// Leaves Module null and skips CreateDataRepresentation, which reads Module.
    /// </summary>
    public UnknownModuleViewModel()
    {
      IsExpandable = false;
    }

    public UnknownModuleViewModel(IoCheckerModule module, IoCheckerModuleCategory category) : base(module, category)
    {
      CreateDataRepresentation();

      IsExpandable = false;
    }

    public override void CreateDataRepresentation()
    {
      // Any submodule with outputs marks the module as output, and the Power category always
      // gives PWR. With no submodules, ModuleInOut stays None.
      foreach (Submodule submodule in Module.Module.Submodules)
      {
        if (submodule.IoDataInfo.Input.Count > 0 && ModuleInOut != IoTestModuleInOut.Out)
        {
          ModuleInOut = IoTestModuleInOut.In;
        }
        if (submodule.IoDataInfo.Output.Count > 0)
        {
          ModuleInOut = IoTestModuleInOut.Out;
        }
        if (Module.Category == IoCheckerModuleCategory.Power)
        {
          ModuleInOut = IoTestModuleInOut.PWR;
        }
      }
    }
  }
}
