/*
 * Handles the reply to a ProfiEnergy get-mode read request. On success it passes the first
 * read-response payload to the data processor, which updates the shared current state. It then
 * sends that state back to the previous phase or on to the next phase, depending on the modes that
 * were parsed.
 */
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Core.Profinet.PNIO;
using Dorroro.Core.ProfiEnergy.Interfaces;
using Velteza.Common.Base;
using System;
using System.Linq;

namespace Dorroro.Core.ProfiEnergy.Phases
{
    internal class ReadGetModePhase : ReadServiceRequestPhase
    {
        #region Constructors

        public ReadGetModePhase(ICommunicationManager communicationManager, IPeDataProcessor dataProcessor) : base(communicationManager, dataProcessor)
        {
        }

        public ReadGetModePhase(ICommunicationManager communicationManager, IPeDataProcessor dataProcessor, bool keepConnection) : base(communicationManager, dataProcessor, keepConnection)
        {
        }

        public ReadGetModePhase(ICommunicationManager communicationManager,
                                IPeDataProcessor dataProcessor,
                                IPePhase previousPhase) : base(communicationManager, dataProcessor)
        {
            // Only this constructor or the property setter assigns PreviousPhase, which is where
            // control goes back to.
            PreviousPhase = previousPhase;
        }

        #endregion

        #region Public Methods

        public IPePhase PreviousPhase { get; set; }

        public override void CommunicationFinished(CommunicationFinishedEventArgs e)
        {
            // A non-zero read status goes to the base, which retries the read.
            if (e.Response.ResponsePacket.Ethernet.IpV4.Udp.Rpc.PnioRead.Status.Status != 0U)
            {
                base.CommunicationFinished(e);
                return;
            }

            // If the response holds no values, FirstOrDefault yields null, and that null is passed
            // to Process.
            byte[] responsePacket = e.Response.ResponsePacket.Ethernet.IpV4.Udp.Rpc.PnioRead.PnioReadRes.Values.FirstOrDefault();
            DataProcessor.Process(responsePacket, CurrentState);

            // A mode counts as not yet resolved when it is flagged energy-saving but is not a
            // PeEnergySavingMode object, or flagged sleep but is not a PeSleepMode object.
            if (CurrentState.ProfiEnergyData.SupportedModes.Any(m => ((m.IsSavingEnergyMode && !(m is Domain.ProfiEnergy.PeEnergySavingMode)) || (m.IsSleepMode && !(m is Domain.ProfiEnergy.PeSleepMode)))))
            {
                PreviousPhase.Progress(Result.Ok(), CurrentState);
            }
            else
            {
                NextPhase.Progress(Result.Ok(), CurrentState);
            }
        }

        #endregion
    }
}
