/*
 * Roles a device can take; CPU is first and therefore default.
 */
using System;

namespace Sinetplan.Domain
{
  [Serializable]
  public enum SnpDeviceRole
  {
    CPU,
    GW,
    SAFETY,
    IO,
    HMI,
    SWITCH,
    IPC,
    NRT,
    GENERIC
  }
}
