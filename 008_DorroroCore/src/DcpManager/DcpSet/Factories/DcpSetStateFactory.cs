using Dorroro.Core.DcpManager.DcpSet.States;

namespace Dorroro.Core.DcpManager.DcpSet.Factories
{
    public class DcpSetStateFactory : IDcpSetStateFactory
    {
        /// <summary>
        /// Each call creates a new state. These are the DcpSet states, not the DcpReset ones with
        /// the same names.
        /// </summary>
        public ValidateParametersState CreateValidateParametersState() => new ValidateParametersState();

        public SetNetworkParametersState CreateSetNetworkParametersState() => new SetNetworkParametersState();

        public SetDeviceNameState CreateSetDeviceNameState() => new SetDeviceNameState();

        public SetIpSuiteState CreateSetIpSuiteState() => new SetIpSuiteState();

        public SetDhcpClientIdState CreateSetDhcpClientIdState() => new SetDhcpClientIdState();

        public ReadDeviceArDataState CreateReadArDataState() => new ReadDeviceArDataState();

        public TreatActiveArDevicesState CreateTreatActiveArDevicesState() => new TreatActiveArDevicesState();

        public EndState CreateEndState() => new EndState();
    }
}
