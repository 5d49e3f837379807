using Dorroro.Core.DcpManager.DcpReset.States;

namespace Dorroro.Core.DcpManager.DcpReset.Factories
{
    public class DcpResetStateFactory : IDcpResetStateFactory
    {
        /// <summary>
        /// Each call creates a new state, so no state object is shared between runs.
        /// </summary>
        public ResetNetworkParametersState CreateResetNetworkParametersState() => new ResetNetworkParametersState();

        public ReadDeviceArDataState CreateReadArDataState() => new ReadDeviceArDataState();

        public TreatActiveArDevicesState CreateTreatActiveArDevicesState() => new TreatActiveArDevicesState();

        public EndState CreateEndState() => new EndState();
    }
}
