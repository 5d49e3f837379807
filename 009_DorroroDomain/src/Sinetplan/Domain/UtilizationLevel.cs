/*
 * Utilization levels are bit flags, so Low | High combines to 5.
 */
using System;

namespace Sinetplan.Domain {
  [Flags]
  [Serializable]
  public enum UtilizationLevel {
    Low = 1,

    Medium = 2,

    High = 4
  }
}
