/*
 * Wraps a device to give read access to its ports, its interfaces and its grouping state.
 */
using System.Collections.Generic;

namespace Dorroro.Domain.SinetplanDomain {
  public interface IAnpDeviceWrapper {
    IEnumerable<IAnpPortWrapper> Ports { get; }

    IEnumerable<IAnpInterfaceWrapper> Interfaces { get; }

    bool IsGrouped { get; }
  }
}
