/*
 * How a flow sends data; UNICAST is first, the default value.
 */
using System;

namespace Sinetplan.Domain
{
  [Serializable]
  public enum TransmissionType
  {
    UNICAST,
    BROADCAST,
    MULTICAST
  }
}
