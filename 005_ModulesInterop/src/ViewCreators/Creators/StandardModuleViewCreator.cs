/*
 * Links in a chain that builds a module's view. The standard creator handles modules of one
 * category, and the unknown creator accepts any module, so placed last it ends the chain.
 */
using System;
using ModulesInterop.ViewCreators.Domain;

namespace ModulesInterop.ViewCreators.Creators
{
  public class StandardModuleViewCreator<T> : ModuleViewCreator where T : System.Windows.Controls.UserControl, IModuleView, new()
  {
    private string moduleName;
    private IoCheckerModuleCategory category;

    public StandardModuleViewCreator(string deviceName,  IoCheckerModuleCategory category)
    {
      // For example, device name "X" with category Power gives "X Power".
      this.moduleName = string.Format("{0} {1}", deviceName, category.ToString());
      this.category = category;
    }

    public override IModuleView CreateView(IoCheckerModule module)
    {
      // The view model comes from the module itself; wrapping it in a ModuleViewModelContainer
      // runs its CreateDataRepresentation before the new view receives it as DataContext.
      IModuleViewModel viewModelBase = module.ResolveModuleViewModel();

      ModuleViewModelContainer viewModelContainer = new ModuleViewModelContainer(this.moduleName, module.Device.DeviceID, viewModelBase);

      T view = new T();
      view.DataContext = viewModelContainer;

      return view;
    }

    public override bool IsValid(IoCheckerModule module)
    {
      return module.Category.Equals(this.category);
    }
  }

  public class UnknownModuleViewCreator<T> : StandardModuleViewCreator<T> where T : System.Windows.Controls.UserControl, IModuleView, new()
  {
    public UnknownModuleViewCreator(string deviceName, IoCheckerModuleCategory category) : base(deviceName, category)
    {
      
    }

    public override bool IsValid(IoCheckerModule module)
    {
      return true;
    }
  }
}
