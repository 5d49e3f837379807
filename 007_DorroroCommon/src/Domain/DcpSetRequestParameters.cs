namespace Dorroro.Common.Domain
{
    using Interfaces;

    /// <summary>
    /// Reusable function to update a single parameter which could be a part of a deivce's network parameters (e.g.).
    /// </summary>
    public delegate void ShowFaultyParameterInfo(string faultyParameter);

    /// <summary>
    /// Function to confirm a reset of ar (var: operation volatile).
    /// </summary>
    /// <param name="title">Dialog title.</param>
    /// <param name="message">Dialog / mesaage box text.</param>
    /// <returns>True if user confirmed to connect to controller / proceed, otherwise false.</returns>
    public delegate bool ConfirmActiveArSet(string title, string message);

    /// <summary>
    /// Function to inform about communication errors.
    /// </summary>
    /// <param name="title">Dialog title.</param>
    /// <param name="message">Dialog / mesaage box text.</param>
    /// <param name="device">Related device.</param>
    public delegate void ShowCommunicationErrorInfo(string title, string message, Velteza.Scanner.Domain.Interfaces.IScannerDevice device);

    /// <summary>
    /// Receives the name of a cloned device; DcpSetRequestParameters' default always returns true.
    /// </summary>
    public delegate bool ConfirmClones(string clonedDeviceName);

    /// <summary>
    /// AddressTypes offered by profinet specification for ip parameters
    /// </summary>
    public static class DcpParameterNames
    {
        /// <summary>
        /// Ip address name.
        /// </summary>
        public const string IpAddress = "IP Address";

        /// <summary>
        /// Subnet mask name.
        /// </summary>
        public const string SubnetMask = "Subnet Mask";

        /// <summary>
        /// Device name.
        /// </summary>
        public const string DeviceName = "Device Name";

        /// <summary>
        /// Gateway name.
        /// </summary>
        public const string Gateway = "Router IP Address";
    }

    /// <summary>
    /// Logic to reopen the dialog where the user specified the new network parameters.
    /// </summary>
    public delegate void ReopenNetworkParametersDialog();

    /// <summary>
    /// Action to perfom when all network parameters are set (simultaneously).
    /// </summary>
    public delegate void SetNetworkParametersFinished();

    /// <summary>
    /// Request bundle whose defaults need no user: confirmations return true and notifications do
    /// nothing.
    /// </summary>
    public class DcpSetRequestParameters : IDcpSetRequestParameters
    {
        public DcpSetRequestParameters(DeviceConfiguration configuration)
        {
            // Stored as given; null is not rejected.
            this.Configuration = configuration;

            // The default always confirms; replace it to ask the user.
            ConfirmActiveArSet = (title, message) => true;

            // No-op defaults keep every delegate non-null, so callers can invoke them directly.
            // Assigning null through a setter removes that guarantee.
            this.ShowCommunicationErrorInfo = (title, message, device) => { };

            // Clones are accepted unless this is replaced.
            this.ConfirmClones = c => true;

            this.SetNetworkParametersFinished = () => { };

            ShowFaultyParameterInfo = p => { };

            this.ReopenNetworkParametersDialog = () => { };
        }

        public DeviceConfiguration Configuration { get; set; }

        public ConfirmActiveArSet ConfirmActiveArSet { get; set; }

        public ShowCommunicationErrorInfo ShowCommunicationErrorInfo { get; set; }

        public ConfirmClones ConfirmClones { get; set; }

        public SetNetworkParametersFinished SetNetworkParametersFinished { get; set; }

        public ShowFaultyParameterInfo ShowFaultyParameterInfo { get; set; }

        public ReopenNetworkParametersDialog ReopenNetworkParametersDialog { get; set; }
    }
}
