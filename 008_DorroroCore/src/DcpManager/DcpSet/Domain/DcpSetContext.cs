using Dorroro.Common.Interfaces;
using Dorroro.Core.DcpManager.DcpSet.Factories;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Core.DcpManager.DcpSet.Domain
{
    /// <summary>
    /// The shared data of one set run: what is set, what was found and how it went. The flags
    /// start as "nothing went wrong".
    /// </summary>
    public class DcpSetContext
    {
        public INetworkCoreManager NetworkCoreManager { get; private set; }

        public IDcpSetRequestParameters RequestParameters { get; private set; }

        public DcpSetParameters DcpSetParameters { get; private set; }

        public IDcpSetStateFactory StateFactory { get; } = new DcpSetStateFactory();

        /// <summary>
        /// Set when a request found no device or the device refused it.
        /// </summary>
        public bool IsNotTreated { get; set; }

        /// <summary>
        /// Set when the DHCP client id could not be set.
        /// </summary>
        public bool DhcpIsNotTreated { get; set; }

        /// <summary>
        /// Cleared when the user did not confirm setting a device that has active ARs.
        /// </summary>
        public bool IsArConfirmed { get; set; } = true;

        /// <summary>
        /// Cleared when the user did not confirm a name that another device already has.
        /// </summary>
        public bool IsCloneConfirmed { get; set; } = true;

        /// <summary>
        /// The name (DcpParameterNames) of the first value that cannot be set; empty for none.
        /// </summary>
        public string FaultyParameter { get; set; } = string.Empty;

        /// <summary>
        /// The application relations the device has open, as read from its ARData record.
        /// </summary>
        public int ActiveArCount { get; set; }

        public void Init(INetworkCoreManager networkCoreManager, IDcpSetRequestParameters requestParameters)
        {
            NetworkCoreManager = networkCoreManager;
            RequestParameters = requestParameters;
            DcpSetParameters = new DcpSetParameters(requestParameters.Configuration);
        }

        public void TransitionToState(IDcpSetState state)
        {
            state.EnterState(this);
        }

        public void ShowFaultyParameterInfo(string faultyParameter)
        {
            RequestParameters.ShowFaultyParameterInfo(faultyParameter);
        }

        public void ReopenNetworkParametersDialog()
        {
            RequestParameters.ReopenNetworkParametersDialog();
        }

        public void ShowCommunicationErrorInfo(string title, string message, IScannerDevice device)
        {
            RequestParameters.ShowCommunicationErrorInfo(title, message, device);
        }

        public void SetNetworkParametersFinished()
        {
            RequestParameters.SetNetworkParametersFinished();
        }
    }
}
