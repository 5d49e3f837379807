/*
 * Reads diagnostic buffers early in the scan by sending read-implicit requests with index 0xF80C
 * through the ReadImplicitProcessor. Process sets the status and fast speed, subscribes to
 * CommunicationFinished, and then sends the requests for the devices that pass
 * CommunicationFilter. Completion calls Finish, which detaches and starts NextPhase. Stop detaches
 * and stops the rest of the chain.
 */
using System;
using System.Collections.Generic;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.ScannerPhases.Domain;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.ScannerPhases.Phases
{
    /// <summary>
    /// Phase for reading buffers before they get overwritten. Devices that do not support Merged Single Values might start sending partial responses to certain requests.
    /// </summary>
    public class ReadDiagnosticBuffersPhase : ScannerPhase
    {
        public ReadDiagnosticBuffersPhase(IScannerProcessors scannerProcessors) : base(scannerProcessors)
        {
        }

        protected override void Process()
        {
            ScannerProcessors.SetScannerStatus(ScannerState.ReadingDiagnosticBuffers);
            ScannerProcessors.SetCommunicationPhase(ScannerSpeed.Fast);
            ScannerProcessors.ReadImplicitProcessor.CommunicationFinished += CommunicationFinished;
            // The last boolean is false, as it is in the asset-management and energy reads.
            ScannerProcessors.ReadImplicitProcessor.SendReadImplicitRequests(CommunicationFilter, 0xF80C, true, false);
        }

        public override void Stop()
        {
            ScannerProcessors.ReadImplicitProcessor.CommunicationFinished -= CommunicationFinished;
            NextPhase.Stop();
        }

        public override void Finish()
        {
            ScannerProcessors.ReadImplicitProcessor.CommunicationFinished -= CommunicationFinished;
            NextPhase.Start();
        }

        public override void Validate(List<IScannerDomainPhase> previousPhases)
        {
            if (NextPhase == null)
            {
                throw new NullReferenceException("ReadDiagnosticBuffersPhase NextPhase is null. Phases do not form circle. It has to start with stopped phase and end with stopped phase.");
            }

            // Apart from the null NextPhase test, this is the only check. No earlier phase type is
            // required, so any position in the chain passes validation.
            if (previousPhases.Contains(this))
            {
                throw new ArgumentException("This instance of ReadDiagnosticBuffersPhase was already added. There is duplication of phase object instances in the factory.");
            }

            previousPhases.Add(this);
            NextPhase.Validate(previousPhases);
        }

        /// <summary>
        /// Runs on the processor's completion and hands control to Finish, which ends this phase
        /// and moves the chain forward.
        /// </summary>
        private void CommunicationFinished(object sender, EventArgs e)
        {
            Finish();
        }
    }
}
