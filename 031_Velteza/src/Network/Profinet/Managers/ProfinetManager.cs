namespace Velteza.Network.Profinet.Managers
{
    using System;
    using System.Threading;

    using PcapDotNet.Packets;
    using PcapDotNet.Packets.Ethernet;

    using Velteza.Network.Profinet.Domain.Parameters;
    using Velteza.Network.Profinet.Domain.Parameters.WakeOnLan;

    /// <summary>
    /// Sends the requests that need no answer: wake-on-LAN frames.
    /// </summary>
    public class ProfinetManager : IProfinetManager
    {
        /// <summary>
        /// 0x0842 is the EtherType used for wake-on-LAN frames.
        /// </summary>
        private const EthernetType WakeOnLanEtherType = (EthernetType)0x0842;

        private readonly ProfinetSetup setup;

        public ProfinetManager(ProfinetSetup setup)
        {
            this.setup = setup;
        }

        public ProfinetSetup Setup => this.setup;

        public void ProcessRequest(IRequestParameters parameters)
        {
            // Returns at once and does the work on a thread-pool thread. An exception there cannot
            // reach the caller, so it is logged and passed to HandleException if one is set.
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    if (parameters is WakeOnLanRequestParameters wakeOnLan)
                    {
                        this.SendWakeOnLan(wakeOnLan);
                    }
                    else
                    {
                        this.setup.Logger.Warn("The PROFINET manager does not handle " + parameters.GetType().Name);
                    }
                }
                catch (Exception ex)
                {
                    this.setup.Logger.LogException(ex);
                    this.setup.ProfinetUtilities.HandleException?.Invoke(ex);
                }
            });
        }

        private void SendWakeOnLan(WakeOnLanRequestParameters parameters)
        {
            // Throwing here lands in the catch of ProcessRequest, not at the caller.
            var ownDevice = this.setup.NetworkCommunicationUtilities.Settings.SelectedPacketDevice ?? throw new InvalidOperationException("No network adapter is selected.");
            var ethernet = new EthernetLayer
            {
                Source = new MacAddress(ownDevice.MacAddress),
                Destination = new MacAddress("FF:FF:FF:FF:FF:FF"),
                EtherType = WakeOnLanEtherType
            };
            var payload = new PayloadLayer { Data = new Datagram(parameters.GetMagicBytes()) };
            this.setup.NetworkCommunicationManager.Send(new PacketBuilder(ethernet, payload).Build(DateTime.Now));
        }
    }
}
