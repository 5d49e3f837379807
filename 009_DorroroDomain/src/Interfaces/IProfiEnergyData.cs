/*
 * Pairs a device's PEM status with an integer entity class, both settable.
 */
using Dorroro.Domain.ProfiEnergy;

namespace Dorroro.Domain.Interfaces
{
    public interface IProfiEnergyData
    {
        DevicePemStatus PemStatus { get; set; }
        int PeEntityClass { get; set; }
    }
}
