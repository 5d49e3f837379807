namespace Velteza.Scanner.Common.Interfaces
{
    using Velteza.Network.Communication.Domain.NetworkCapture;
    using Velteza.Network.Communication.Domain.NetworkCommunication;
    using Velteza.Network.Communication.Managers;
    using Velteza.Network.Profinet.Domain.Parameters;
    using Velteza.Network.Profinet.Managers;
    using Velteza.Scanner.Domain.Interfaces;
    using Velteza.Scanner.Processing.Domain;
    using Velteza.Scanner.Processing.Managers;

    /// <summary>
    /// The network core of a scanner program: the packet devices, the communication and capture
    /// channels, the PROFINET manager beneath and the processing manager above it.
    /// </summary>
    public interface IScannerNetworkCoreManager
    {
        INetworkPacketDeviceManager NetworkPacketDeviceManager { get; }

        INetworkCommunicationUtilities NetworkCommunicationUtilities { get; }

        INetworkPcapCommunicationManager NetworkCommunicationManager { get; }

        INetworkCaptureManager NetworkCaptureManager { get; }

        INetworkCaptureUtilities NetworkCaptureUtilities { get; }

        IProfinetManager ProfinetManager { get; }

        IProcessingManager ProcessingManager { get; }

        IScannerDomainFactory DomainFactory { get; }

        /// <summary>
        /// Hands the request to the processing manager, which answers with domain objects.
        /// </summary>
        void SendProcessingRequest(ICommunicationRequestParameters parameters);

        /// <summary>
        /// Hands the request straight to the PROFINET manager.
        /// </summary>
        void SendProfinetrequest(IRequestParameters parameters);
    }
}
