/*
 * Names the numeric type of a measurement value; Unknown is zero.
 */
using System;

namespace Dorroro.Domain.ProfiEnergy
{
  public enum MeasurementDataTypeEnum
  {
    Unknown = 0,
    Float = 1,
    Double = 2,
    Int = 3
  }
}
