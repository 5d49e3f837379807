/*
 * Wraps a module view model together with the name and device ID shown for it, and forwards
 * selection to the wrapped view model. Building the wrapper triggers the wrapped model's
 * CreateDataRepresentation.
 */
using Dorroro.Domain;
using Dorroro.Gui.Common.ViewModels;

namespace ModulesInterop
{
  public class ModuleViewModelContainer : ViewModelBase, IModuleViewModelContainer
  {
    private int deviceID;
    private string moduleName;
    private IModuleViewModel moduleDataContext;
    private bool isSelected;

    public ModuleViewModelContainer(string moduleName, int deviceID, IModuleViewModel moduleDataContext)
    {
      this.DeviceID = deviceID;
      this.ModuleName = moduleName;
      this.ModuleDataContext = moduleDataContext;
      // A null view model fails here; a later assignment through ModuleDataContext does not
      // rebuild the data representation.
      this.ModuleDataContext.CreateDataRepresentation();
    }

    public bool IsSelected
    {
      get { return this.isSelected; }
      set
      {
        // Selection is pushed down to the wrapped view model when one is set, so both report the
        // same IsSelected.
        this.isSelected = value;
        if (this.ModuleDataContext != null)
        {
          this.ModuleDataContext.IsSelected = value;
        }
        OnPropertyChanged("IsSelected");
      }
    }
    public int DeviceID
    {
      get { return this.deviceID; }
      set
      {
        this.deviceID = value;
        OnPropertyChanged("DeviceID");
      }
    }


    public string ModuleName
    {
      get { return this.moduleName; }
      set
      {
        this.moduleName = value;
        OnPropertyChanged("ModuleName");
      }
    }

    public IModuleViewModel ModuleDataContext
    {
      get { return this.moduleDataContext; }
      set
      {
        this.moduleDataContext = value;
        OnPropertyChanged("ModuleDataContext");
      }
    }
  }
}
