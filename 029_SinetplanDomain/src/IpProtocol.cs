/*
 * Protocol kinds a flow can carry; UNKNOWN is first, the default.
 */
using System;

namespace Sinetplan.Domain
{
  [Serializable]
  public enum IpProtocol
  {
    UNKNOWN,
    TCP,
    UDP,
    ARP,
    PNIO,
    HSYNC,
    DCP,
    PTCP
  }
}
