/*
 * Links a device and an interface as one assigned-controller entry.
 */
using Sinetplan.Domain.Network;

namespace Sinetplan.Domain.Interfaces
{
  public interface IAnpAssignedController
  {
    IAnpDevice Device { get; set; }

    IAnpInterface Interface { get; set; }
  }
}
