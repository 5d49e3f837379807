/*
 * Ends a PROFIenergy read: on entry it sends a generic release to the device and clears IsReading
 * whatever the outcome. Its communication callbacks and Cancel do nothing, because the flag is
 * already cleared on entry.
 */
using System;
using Dorroro.Common;
using Dorroro.Common.CommunicationManager;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Common.Logging;
using Dorroro.Core.ProfiEnergy.Domain;
using Dorroro.Core.ProfiEnergy.States.Abstract;

namespace Dorroro.Core.ProfiEnergy.States.Concrete
{
    internal class EndState : PeStateBase
    {
        public EndState(ICommunicationManager communicationManager) : base(communicationManager)
        {
        }

        public override void EnterState(PeContext peContext)
        {
            try
            {
                // A fresh ticket is used here rather than the state's own Ticket, and any
                // exception is logged and not rethrown.
                this.CommunicationManager.SendGenericRelease(new CommunicationTicket(), peContext.Device);
            }
            catch(Exception exception)
            {
                DorroroLogger.LogException(exception);
            }
            finally
            {
                // In finally so that a failed release still lets ReadData start a new read for
                // this device later.
                peContext.Device.ProfiEnergyData.IsReading = false;
            }
        }

        public override void CommunicationFinished(CommunicationFinishedEventArgs e)
        {
            //Wird von EnterState gesetztm device.ProfiEnergyData.IsReading = false; 
        }

        public override void CommunicationFailed(CommunicationFailureEventArgs e)
        {
            //Wird von EnterState gesetztm device.ProfiEnergyData.IsReading = false; 
        }

        public override void Cancel(PeContext peContext)
        {
            //Wird von EnterState gesetztm device.ProfiEnergyData.IsReading = false; 
        }
    }
}
