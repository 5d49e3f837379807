using System.Linq;
using Dorroro.Core.DcpManager.DcpReset.Domain;
using Velteza.Network.Profinet.Utilities;
using Velteza.Scanner.Domain.Interfaces;
using Velteza.Scanner.Processing.Parameters.Pnio;

namespace Dorroro.Core.DcpManager.DcpReset.States
{
    /// <summary>
    /// Reads the ARData record of every device with an IP address; a device that cannot answer
    /// counts as one without active ARs. The next state follows the last answer.
    /// </summary>
    public class ReadDeviceArDataState : IDcpResetState
    {
        public void EnterState(DcpResetContext context)
        {
            var devices = context.Devices.Where(d => !string.IsNullOrEmpty(d.IpAddress) && d.IpAddress != "0.0.0.0").ToList();
            var outstanding = devices.Count;
            // With nothing to ask, no answer would ever arrive to move the run on.
            if (outstanding == 0)
            {
                context.TransitionToState(context.StateFactory.CreateTreatActiveArDevicesState());
                return;
            }

            void Answered(IScannerDevice device, bool hasActiveAr)
            {
                // Answers may come on several threads; the count and the list change only under
                // the lock.
                lock (context)
                {
                    if (hasActiveAr)
                    {
                        context.ActiveArDevices.Add(device);
                    }

                    if (--outstanding > 0)
                    {
                        return;
                    }
                }

                // Reached only by the answer that brings the count to zero, so the transition
                // happens once, outside the lock.
                context.TransitionToState(context.StateFactory.CreateTreatActiveArDevicesState());
            }

            foreach (var device in devices)
            {
                context.NetworkCoreManager.ProcessingManager.ProcessRequest(new ReadArDataRequestParameters
                {
                    ProfinetInterface = device,
                    Priority = PacketPriority.High,
                    CommunicationFinished = response => Answered(device, response.Response.Responses
                        .Select(p => p.Packet.Ethernet.IpV4?.Udp?.Rpc?.PnioCmImplicitRead?.ArDataRecord)
                        .FirstOrDefault(r => r != null)?.ArData.ArDataBlocks.Count > 0),
                    CommunicationFailure = p => Answered(device, false),
                    CommunicationTimedOut = p => Answered(device, false),
                    CommunicationException = e => Answered(device, false)
                });
            }
        }
    }
}
