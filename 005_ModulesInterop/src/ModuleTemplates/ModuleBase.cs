/*
 * Prism module base that holds the view registry and settings passed to its constructor.
 * InitializeModule stores the device ID and registers the view delegate under that ID in
 * ModuleVisuals, replacing any earlier one. Initialize and GetView do nothing by default.
 */
using Microsoft.Practices.Prism.Modularity;

namespace ModulesInterop.ModuleTemplates
{
  public class ModuleBase : IModule
  {
    public ModuleBase(IModuleVisuals moduleVisuals, IIoTestModuleSettings ioTestModuleSettings)
    {
      this.ModuleVisuals = moduleVisuals;
      this.IoTestModuleSettings = ioTestModuleSettings;
    }

    public int DeviceID { get; set; }

    public IModuleVisuals ModuleVisuals { get; set; }
    public IIoTestModuleSettings IoTestModuleSettings { get; set; }

    public virtual void Initialize()
    {
    }

    public void InitializeModule(int deviceId, GetViewsDelegate getView)
    {
      DeviceID = deviceId;
      this.ModuleVisuals.RegisterGetViewDelegate(deviceId, getView);
    }

    public virtual IModuleView GetView(IoCheckerModule module)
    {
      return null;
    }
  }
}
