/*
 * Registry of view-creation delegates keyed by device ID; CreateModuleView looks up the delegate
 * for the device and runs it on the module, and a null module gives null.
 */
using System.Collections.Generic;
using ModulesInterop.ViewCreators.Domain;

namespace ModulesInterop
{
  public class ModuleVisuals : IModuleVisuals
  {
    public ModuleVisuals()
    {
      GetViews = new Dictionary<int, GetViewsDelegate>();
    }

    public Dictionary<int, GetViewsDelegate> GetViews { get; set; }

    public IModuleView CreateModuleView(int deviceID, IoCheckerModule module)
    {
      IModuleView ret = null;
      if (module != null)
      {
        GetViewsDelegate viewCreator;
        // An unregistered device ID falls back to the delegate under -1, so with entries 5 and -1
        // device 7 uses the -1 delegate. A key present with a null delegate gives null without
        // falling back.
        if (GetViews.TryGetValue(deviceID, out viewCreator))
        {
          if (viewCreator != null)
          {
            ret = viewCreator(module);
          }
        }
        else if (GetViews.TryGetValue(-1, out viewCreator))
        {
          if (viewCreator != null)
          {
            ret = viewCreator(module);
          }
        }
      }
      return ret;
    }

    public IModuleView CreateModuleView(ModuleViewCreatorData data)
    {
      return CreateModuleView(data.DeviceId, data.Module);
    }

    public void RegisterGetViewDelegate(int deviceId, GetViewsDelegate getView)
    {
      GetViews[deviceId] = getView;
    }
  }
}
