using System.Linq;
using Dorroro.Core.DcpManager.DcpReset.Domain;
using Dorroro.Domain;
using Velteza.Network.Communication.PacketCommunication.Builders;
using Velteza.Network.Profinet.Utilities;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;
using Velteza.Scanner.Processing.Parameters.Dcp;

namespace Dorroro.Core.DcpManager.DcpReset.States
{
    /// <summary>
    /// Resets the communication parameters (name, IP) of every device by DCP; a device that does
    /// not confirm is not treated. The end follows the last answer.
    /// </summary>
    public class ResetNetworkParametersState : IDcpResetState
    {
        public void EnterState(DcpResetContext context)
        {
            // Every device is reset, including those without an IP address.
            var outstanding = context.Devices.Count;
            if (outstanding == 0)
            {
                // With an empty list no answer would come to reach the end.
                context.TransitionToState(context.StateFactory.CreateEndState());
                return;
            }

            void Answered(IScannerDevice device, bool isReset)
            {
                lock (context)
                {
                    // A device that is not an IPnInterfaceBase is not listed and so goes unnamed
                    // in the error.
                    if (!isReset && device is IPnInterfaceBase pnInterface)
                    {
                        context.NotTreatedDevices.Add(pnInterface);
                    }

                    if (--outstanding > 0)
                    {
                        return;
                    }
                }

                // Only the last answer gets here, so the end is entered once, outside the lock.
                context.TransitionToState(context.StateFactory.CreateEndState());
            }

            foreach (var device in context.Devices)
            {
                context.NetworkCoreManager.ProcessingManager.ProcessRequest(new ResetToFactoryRequestParameters
                {
                    ProfinetInterface = device,
                    ResetType = BuilderResetType.ResetCommunicationParameter,
                    Priority = PacketPriority.High,
                    CommunicationFinished = response => Answered(device, response.Response.Responses.FirstOrDefault()?.Packet.GetDcpGetSetError() == DcpErrors.NO_ERROR),
                    CommunicationFailure = p => Answered(device, false),
                    CommunicationTimedOut = p => Answered(device, false),
                    CommunicationException = e => Answered(device, false)
                });
            }
        }
    }
}
