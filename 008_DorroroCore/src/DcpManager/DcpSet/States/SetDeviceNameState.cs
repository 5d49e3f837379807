using Dorroro.Core.DcpManager.DcpSet.Domain;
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
            SendSet(context, new SetNameOfStationRequestParameters { NameOfStation = parameters.NameOfStation, IsPermanent = parameters.IsPermanent }, confirmed =>
            {
                // The interface keeps its old name unless the device confirmed the new one.
                if (confirmed)
                {
                    parameters.Interface.NameOfStation = parameters.NameOfStation;
                }
                else
                {
                    // A refused name marks the run but does not stop it.
                    context.IsNotTreated = true;
                }

                // The addresses are set whether or not the name was confirmed.
                SetNetworkParametersState.SetAddresses(context);
            });
        }
    }
}
