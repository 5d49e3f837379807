/*
 * Declares a factory with one creation method for each state of the DCP set workflow, from
 * parameter validation through to the end state, so callers get state objects through it rather
 * than by constructing them.
 */
namespace Dorroro.Core.DcpManager.DcpSet.Factories
{
    public interface IDcpSetStateFactory
    {
        States.ValidateParametersState CreateValidateParametersState();
        States.SetNetworkParametersState CreateSetNetworkParametersState();
        States.SetDeviceNameState CreateSetDeviceNameState();
        States.SetIpSuiteState CreateSetIpSuiteState();
        States.SetDhcpClientIdState CreateSetDhcpClientIdState();
        States.ReadDeviceArDataState CreateReadArDataState();
        States.TreatActiveArDevicesState CreateTreatActiveArDevicesState();
        States.EndState CreateEndState();
    }
}
