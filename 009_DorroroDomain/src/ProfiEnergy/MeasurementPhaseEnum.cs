/*
 * Names the phase or conductor pair of a measurement; None is zero.
 */
namespace Dorroro.Domain.ProfiEnergy
{
  public enum MeasurementPhaseEnum
  {
    None = 0,
    A = 1,
    B = 2,
    C = 3,
    AB = 4,
    BC = 5,
    CA = 6,
    AN = 7,
    BN = 8,
    CN = 9
  }
}
