namespace Velteza.Network.Profinet.Managers
{
    using Velteza.Network.Communication.Domain.NetworkCapture;
    using Velteza.Network.Communication.Domain.NetworkCommunication;
    using Velteza.Network.Communication.Managers;
    using Velteza.Network.Profinet.Utilities;

    /// <summary>
    /// Builds the communication channel, its capture and the PROFINET manager over them.
    /// </summary>
    public class ProfinetSetup
    {
        /// <summary>
        /// The steps run in dependency order. The capture manager and the utilities exist before
        /// the communication manager that takes them. The PROFINET manager comes last, since it
        /// reaches every other member through this setup.
        /// </summary>
        public ProfinetSetup(ICommunicationLogger logger)
        {
            this.Logger = logger;
            this.ProfinetUtilities = new ProfinetUtilities();
            this.NetworkPacketDeviceManager = new NetworkPacketDeviceManager();
            this.NetworkCommunicationUtilities = new NetworkCommunicationUtilities();
            this.NetworkCaptureUtilities = new NetworkCaptureUtilities();
            // One capture manager instance is both exposed and handed to the communication
            // manager, so both work on the same capture.
            var captureManager = new NetworkCaptureManager(this.NetworkCaptureUtilities);
            this.NetworkCaptureManager = captureManager;
            this.NetworkCommunicationManager = new NetworkPcapCommunicationManager(this.NetworkCommunicationUtilities, captureManager, this.NetworkCaptureUtilities, logger);
            this.ProfinetManager = new ProfinetManager(this);
        }

        public ICommunicationLogger Logger { get; }

        public ProfinetUtilities ProfinetUtilities { get; }

        public INetworkPacketDeviceManager NetworkPacketDeviceManager { get; }

        public INetworkCommunicationUtilities NetworkCommunicationUtilities { get; }

        public NetworkPcapCommunicationManager NetworkCommunicationManager { get; }

        public INetworkCaptureManager NetworkCaptureManager { get; }

        public INetworkCaptureUtilities NetworkCaptureUtilities { get; }

        public IProfinetManager ProfinetManager { get; }
    }
}
