/*
 * Reads the GetMode response and lets GetModeDataProcessor update the device. GetMode is repeated
 * while any supported mode is flagged as a saving or sleep mode without being of the matching mode
 * type. Once no such mode remains, the sequence moves on to WritePemStatusState.
 */
using System.Linq;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Core.ProfiEnergy.DataProcessors;
using Dorroro.Core.ProfiEnergy.States.Abstract;
using Dorroro.Domain.ProfiEnergy;

namespace Dorroro.Core.ProfiEnergy.States.Concrete
{
    internal class ReadGetModeState : ReadServiceRequestStateBase
    {
        public ReadGetModeState(ICommunicationManager communicationManager, GetModeDataProcessor dataProcessor) : base(communicationManager, dataProcessor)
        {
        }

        public override void CommunicationFinished(CommunicationFinishedEventArgs e)
        {
            // A non-zero read status goes to the base, which retries the read.
            if (e.Response.ResponsePacket.Ethernet.IpV4.Udp.Rpc.PnioRead.Status.Status != 0U)
            {
                base.CommunicationFinished(e);
                return;
            }

            var data = e.Response.ResponsePacket.Ethernet.IpV4.Udp.Rpc.PnioRead.PnioReadRes.Values.FirstOrDefault();
            DataProcessor.Process(data, Context.Device);
            // A mode flagged as energy saving that is not a PeEnergySavingMode, or flagged as
            // sleep that is not a PeSleepMode, sends control back to WriteGetModeState. The loop
            // ends only when every flagged mode is of its matching type.
            if (Context.Device.ProfiEnergyData.SupportedModes.Any(m =>
                    (m.IsSavingEnergyMode && !(m is PeEnergySavingMode)) ||
                    (m.IsSleepMode && !(m is PeSleepMode))))
            {
                this.TransitionToState<WriteGetModeState>();
            }
            else
            {
                TransitionToNextState();
            }
        }

        protected override void TransitionToNextState()
        {
            this.TransitionToState<WritePemStatusState>();
        }
    }
}
