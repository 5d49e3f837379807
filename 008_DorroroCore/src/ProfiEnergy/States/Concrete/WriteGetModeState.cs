/*
 * Asks the device for details of one energy-saving or sleep mode that is known only in its basic
 * form. The command is built on entry for the first such mode, and a successful write leads to
 * ReadGetModeState. With no query-modes service or no such mode, it goes on to WritePemStatusState
 * instead. A failed write ends the whole read.
 */
using PcapDotNet.Packets.PnioCm.ProfiEnergy;
using Dorroro.Common;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Core.ProfiEnergy.Domain;
using Dorroro.Core.ProfiEnergy.States.Abstract;
using Dorroro.Domain.ProfiEnergy;
using System.Linq;
using Dorroro.Common.Logging;

namespace Dorroro.Core.ProfiEnergy.States.Concrete
{
    internal class WriteGetModeState : WriteServiceRequestStateBase
    {
        public WriteGetModeState(ICommunicationManager communicationManager) : base(communicationManager, new byte[0])
        {
        }

        public override void EnterState(PeContext peContext)
        {
            DorroroLogger.Debug("WriteGetModeState");
            this.Context = peContext;
            if (this.Context.Device.ProfiEnergyData != null && this.Context.Device.ProfiEnergyData.ServiceRequestIds.Any(s => s.IsQueryModes))
            {
                // Picks modes that are flagged as saving or sleep modes but whose object isn't yet
                // a PeEnergySavingMode or PeSleepMode.
                var idsToRead = this.Context.Device.ProfiEnergyData.SupportedModes.Where(m => (m.IsSavingEnergyMode && !(m is PeEnergySavingMode)) || (m.IsSleepMode && !(m is PeSleepMode))).ToList();

                if (idsToRead.Any())
                {
                    // Only the first matching mode is requested in this dispatch; any further
                    // matches are left for later.
                    var entry = GetMode.GetWriteRequest(idsToRead.First().Value);
                    this.Command = entry;
                    this.PrepareCommunicationManager();
                    this.DispatchRecord(peContext);
                }
                else
                {
                    // Nothing left to query moves the read on to the PEM status step rather than
                    // ending it.
                    this.TransitionToState<WritePemStatusState>();
                }
            }
            else
            {
                this.TransitionToState<WritePemStatusState>();
            }
        }

        public override void CommunicationFinished(CommunicationFinishedEventArgs e)
        {
            this.TransitionToState<ReadGetModeState>();
        }

        public override void CommunicationFailed(CommunicationFailureEventArgs e)
        {
            DorroroLogger.Debug("Write DR Fail -> PE Not supported");
            this.TransitionToState<EndState>();
        }
    }
}
