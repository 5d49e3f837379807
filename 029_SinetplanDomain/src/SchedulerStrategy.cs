/*
 * Scheduling strategies a port can use; Unknown is zero, the default.
 */
using System;

namespace Sinetplan.Domain
{
  [Serializable]
  public enum SchedulerStrategy
  {
    Unknown            = 0,
    FIFO               = 1,
    StrictPriority     = 2,
    WeightedRoundRobin = 3
  }
}
