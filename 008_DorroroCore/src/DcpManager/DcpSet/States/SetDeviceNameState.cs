using System.Linq;
using Dorroro.Core.DcpManager.DcpSet.Domain;
using Velteza.Network.Profinet.Utilities;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Processing.Parameters.Dcp;

namespace Dorroro.Core.DcpManager.DcpSet.States
{
    /// <summary>
    /// Sets the name of station; the interface takes the name once the device confirmed it.
    /// </summary>
    public class SetDeviceNameState : DcpSetState
    {
        public override void EnterState(DcpSetContext context)
        {
            var parameters = context.DcpSetParameters;
            context.NetworkCoreManager.ProcessingManager.ProcessRequest(new SetNameOfStationRequestParameters
            {
                ProfinetInterface = parameters.Interface,
                NameOfStation = parameters.NameOfStation,
                IsPermanent = parameters.IsPermanent,
                Priority = PacketPriority.High,
                CommunicationFinished = response =>
                {
                    if (response.Response.Responses.FirstOrDefault()?.Packet.GetDcpGetSetError() == DcpErrors.NO_ERROR)
                    {
                        parameters.Interface.NameOfStation = parameters.NameOfStation;
                    }
                    else
                    {
                        context.IsNotTreated = true;
                    }

                    SetNetworkParametersState.SetAddresses(context);
                },
                CommunicationFailure = p => Failed(context),
                CommunicationTimedOut = p => Failed(context),
                CommunicationException = e => Failed(context)
            });
        }

        private static void Failed(DcpSetContext context)
        {
            context.IsNotTreated = true;
            SetNetworkParametersState.SetAddresses(context);
        }
    }
}
