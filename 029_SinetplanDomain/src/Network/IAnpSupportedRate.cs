/*
 * A supported port rate given in megabits, plus a read-only byte value.
 */
namespace Sinetplan.Domain.Network
{
  public interface IAnpSupportedRate
  {
    double RateInMbits { get; set; }

    double RateInBytes { get; }
  }
}
