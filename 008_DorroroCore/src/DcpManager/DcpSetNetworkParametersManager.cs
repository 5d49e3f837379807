/*
 * Starts a network-parameter set operation. Each call builds a fresh DcpSetContext from the shared
 * network core manager and the request. It then hands control to the state sequence, beginning at
 * the validation state made by the factory.
 */
using Dorroro.Common.Interfaces;
using Dorroro.Core.DcpManager.DcpSet.Domain;
using Dorroro.Core.DcpManager.DcpSet.Factories;
using Dorroro.Core.DcpManager.DcpSet.States;
using Velteza.Common.Base;
using Prism.Events;

namespace Dorroro.Core.DcpManager
{
    public class DcpSetNetworkParametersManager : IDcpSetNetworkParametersManager
    {
        protected IEventAggregator eventAggregator;
        private readonly IDcpSetStateFactory dcpSetStateFactory;
        private readonly INetworkCoreManager networkCoreManager;

        public DcpSetNetworkParametersManager(INetworkCoreManager networkCoreManager)
        {
            dcpSetStateFactory = new DcpSetStateFactory();
            this.networkCoreManager = networkCoreManager;
        }

        public Result SetNetworkParameters(IDcpSetRequestParameters requestParameters)
        {
            DcpSetContext context = new DcpSetContext();

            // Init runs before the first transition, so the context holds the manager and request
            // when the states run.
            context.Init(networkCoreManager, requestParameters);

            ValidateParametersState dcpSendNetworkConfigState = dcpSetStateFactory.CreateValidateParametersState();
            context.TransitionToState(dcpSendNetworkConfigState);

            // The returned Result does not carry the outcome of the sequence; the states report
            // failures through the context.
            return Result.Ok();
        }
    }
}
