/*
 * Wraps an interface: its ports are read-only, and it holds a settable PnInterface reference.
 */
using System.Collections.Generic;

namespace Dorroro.Domain.SinetplanDomain {
  public interface IAnpInterfaceWrapper {
    IEnumerable<IAnpPortWrapper> Ports { get; }

    IPnInterface PnInterface { get; set; }
  }
}
