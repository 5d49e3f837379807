/*
 * Plain holder pairing a view factory with a device type and module category.
 */
using System;

namespace ModulesInterop
{
  public class ViewFactoryContainer
  {
    public Func<IModuleView> ViewFactory { get; set; }
    public string DeviceType { get; set; }
    public IoCheckerModuleCategory ModuleCategory { get; set; }
  }
}
