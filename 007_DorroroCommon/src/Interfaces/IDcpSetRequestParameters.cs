using Dorroro.Common.Domain;

namespace Dorroro.Common.Interfaces
{
    /// <summary>
    /// A list of parameters, which can be set in case of a failed DCP set call.
    /// </summary>
    public interface IDcpSetRequestParameters
    {
        /// <summary>
        /// The configuration to set a device to.
        /// </summary>
        DeviceConfiguration Configuration { get; set; }

        /// <summary>
        /// Descision, wether to confirm an active AR setting.
        /// </summary>
        ConfirmActiveArSet ConfirmActiveArSet { get; set; }

        /// <summary>
        /// Descision, wether the communication error should be shown or not.
        /// </summary>
        ShowCommunicationErrorInfo ShowCommunicationErrorInfo { get; set; }

        /// <summary>
        /// Descision, wether the clone of an AR should be confirmec, to be automatically cloned later.
        /// </summary>
        ConfirmClones ConfirmClones { get; set; }

        /// <summary>
        /// Descition, wether the network parameters are finished or not.
        /// </summary>
        SetNetworkParametersFinished SetNetworkParametersFinished { get; set; }

        /// <summary>
        /// Descition, wether to show the failed parameter message.
        /// </summary>
        ShowFaultyParameterInfo ShowFaultyParameterInfo { get; set; }

        /// <summary>
        /// Descition, wether to reopen the network parameter dialog.
        /// </summary>
        ReopenNetworkParametersDialog ReopenNetworkParametersDialog { get; set; }
    }
}
