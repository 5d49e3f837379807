/*
 * Holds no fields and has only an empty constructor, so an instance carries no state.
 */
using PcapDotNet.Packets.PnioCm.ProfiEnergy.Domain;
using PcapDotNet.Packets.PnioCm.ProfiEnergy.Enums;
using Dorroro.Common.Logging;
using Dorroro.Domain.ProfiEnergy;

namespace Dorroro.Core.ProfiEnergy.Factories
{
    public class MeasurementValueFactory
    {
        public MeasurementValueFactory()
        {
        }
    }
}
