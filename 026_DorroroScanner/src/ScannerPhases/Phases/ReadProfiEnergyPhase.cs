/*
 * Reads energy-management parameters in the phase chain by sending read-implicit requests with
 * index 0x80A0 through the ReadImplicitProcessor at fast speed. Unlike the other phases shown, the
 * class is internal. Process subscribes to completion before it sends the requests, and completion
 * runs Finish, which detaches and starts NextPhase. Stop detaches and passes the stop on. Validate
 * demands a unique instance and an earlier ReadEpmPhase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.ScannerPhases.Domain;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.ScannerPhases.Phases
{
    /// <summary>
    /// Read Profienergy parameters
    /// </summary>
    internal class ReadProfiEnergyPhase : ScannerPhase
    {
        public ReadProfiEnergyPhase(IScannerProcessors scannerProcessors) : base(scannerProcessors)
        {
        }

        public override void Finish()
        {
            // Detaching here is needed because later read-implicit phases reuse this processor
            // event. Their completion would otherwise also trigger this Finish.
            ScannerProcessors.ReadImplicitProcessor.CommunicationFinished -= CommunicationFinished;
            NextPhase.Start();
        }

        protected override void Process()
        {
            ScannerProcessors.SetScannerStatus(ScannerState.ReadingProfiEnergy);
            ScannerProcessors.SetCommunicationPhase(ScannerSpeed.Fast);
            ScannerProcessors.ReadImplicitProcessor.CommunicationFinished += CommunicationFinished;
            // The requests go only to the devices that CommunicationFilter accepts, and the last
            // boolean is false.
            ScannerProcessors.ReadImplicitProcessor.SendReadImplicitRequests(CommunicationFilter, 0x80A0, true, false);
        }

        public override void Stop()
        {
            ScannerProcessors.ReadImplicitProcessor.CommunicationFinished -= CommunicationFinished;
            NextPhase.Stop();
        }

        public override void Validate(List<IScannerDomainPhase> previousPhases)
        {
            if (NextPhase == null)
            {
                throw new NullReferenceException("ReadProfiEnergyPhase NextPhase is null. Phases do not form circle. It has to start with stopped phase and end with stopped phase.");
            }

            if (previousPhases.Contains(this))
            {
                throw new ArgumentException("This instance of ReadProfiEnergyPhase was already added. There is duplication of phase object instances in the factory.");
            }

            // The match is on the exact type: a ReadEpmPhase must come before this phase in the
            // chain. With only a StoppedPhase in the list, for example, the check throws
            // ArgumentException.
            if (!previousPhases.Any(p => p.GetType() == typeof(ReadEpmPhase)))
            {
                throw new ArgumentException("Prerequisities for ReadProfiEnergyPhase are not met. Previous phases do not contain ReadEpmPhase.");
            }

            previousPhases.Add(this);
            NextPhase.Validate(previousPhases);
        }

        private void CommunicationFinished(object sender, EventArgs e)
        {
            Finish();
        }
    }
}
