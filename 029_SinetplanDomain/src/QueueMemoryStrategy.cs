/*
 * Strategy for queue memory on an interface or asic; Unknown is default.
 */
using System;

namespace Sinetplan.Domain
{
  [Serializable]
  public enum QueueMemoryStrategy
  {
    Unknown         = 0,
    Static          = 1,
    Dynamic         = 2
  }
}
