/*
 * Traffic classes a flow can have; BestEffort is 0 and Background 1, so declaration order differs
 * from numeric order.
 */
using System;

namespace Sinetplan.Domain
{
  [Serializable]
  public enum FlowPriority
  {
    Background           = 1,
    BestEffort           = 0,
    ExcellentEffort      = 2,
    CriticalApplications = 3,
    Video                = 4,
    Voice                = 5,
    InternetworkControl  = 6,
    NetworkControl       = 7,
    RtClass1             = 8,
    RtClass2             = 9,
    RtClass3             = 10,
  }
}
