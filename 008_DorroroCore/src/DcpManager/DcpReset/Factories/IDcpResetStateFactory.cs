/*
 * Declares a factory for the concrete reset state objects, so callers obtain each state through
 * this interface instead of constructing it.
 */
using Dorroro.Core.DcpManager.DcpReset.States;

namespace Dorroro.Core.DcpManager.DcpReset.Factories
{
    public interface IDcpResetStateFactory
    {
        ResetNetworkParametersState CreateResetNetworkParametersState();

        ReadDeviceArDataState CreateReadArDataState();

        TreatActiveArDevicesState CreateTreatActiveArDevicesState();

        EndState CreateEndState();
    }
}
