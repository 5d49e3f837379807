/*
 * One scan step: Start sets the status and fast speed, subscribes to the read-implicit processor's
 * completion event and then sends requests; completion calls Finish, which unsubscribes and starts
 * the next phase.
 */
using System;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.ScannerPhases.Domain;
using Velteza.Scanner.Domain;

namespace Dorroro.Scanner.ScannerPhases.Phases
{
    internal class ProfiEnergyPhase : ScannerPhase
    {
        public ProfiEnergyPhase(IScannerProcessors scannerProcessors)
            : base(scannerProcessors)
        {

        }

        public override void Finish()
        {
            // Unsubscribing first keeps a later completion from starting the next phase again.
            ScannerProcessors.ReadImplicitProcessor.CommunicationFinished -= CommunicationFinished;

            NextPhase.Start();
        }

        public override void Start()
        {
            ScannerProcessors.SetScannerStatus(ScannerState.ScanningProfiEnergy);
            ScannerProcessors.SetCommunicationPhase(ScannerSpeed.Fast);
            // Subscribed before sending, so a completion raised during the send call still reaches
            // this phase.
            ScannerProcessors.ReadImplicitProcessor.CommunicationFinished += CommunicationFinished;

            ScannerProcessors.ReadImplicitProcessor.SendReadImplicitRequests(0x8080, true, false);
        }        

        public override void Stop()
        {
            ScannerProcessors.ReadImplicitProcessor.CommunicationFinished -= CommunicationFinished;
            // Stopping passes down the chain, so later phases stop as well.
            NextPhase.Stop();
        }

        private void CommunicationFinished(object sender, EventArgs e)
        {
            Finish();
        }
    }
}
