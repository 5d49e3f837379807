using System.Linq;
using Dorroro.Core.DcpManager.DcpSet.Domain;
using Velteza.Network.Profinet.Utilities;
using Velteza.Scanner.Processing.Domain;
using Velteza.Scanner.Processing.Parameters.Pnio;

namespace Dorroro.Core.DcpManager.DcpSet.States
{
    /// <summary>
    /// Reads the ARData record of the interface to learn whether a controller works with it. An
    /// interface without IP address cannot answer; then, as when the read fails, none is assumed.
    /// </summary>
    public class ReadDeviceArDataState : DcpSetState
    {
        public override void EnterState(DcpSetContext context)
        {
            var profinetInterface = context.DcpSetParameters.Interface;
            if (string.IsNullOrEmpty(profinetInterface.IpAddress) || profinetInterface.IpAddress == "0.0.0.0")
            {
                Next(context);
                return;
            }

            context.NetworkCoreManager.ProcessingManager.ProcessRequest(new ReadArDataRequestParameters
            {
                ProfinetInterface = profinetInterface,
                Priority = PacketPriority.High,
                CommunicationFinished = response =>
                {
                    context.ActiveArCount = response.Response.Responses
                        .Select(p => p.Packet.Ethernet.IpV4?.Udp?.Rpc?.PnioCmImplicitRead?.ArDataRecord)
                        .FirstOrDefault(r => r != null)?.ArData.ArDataBlocks.Count ?? 0;
                    Next(context);
                },
                CommunicationFailure = p => Next(context),
                CommunicationTimedOut = p => Next(context),
                CommunicationException = e => Next(context)
            });
        }

        private static void Next(DcpSetContext context)
        {
            context.TransitionToState(context.StateFactory.CreateTreatActiveArDevicesState());
        }
    }
}
