namespace Dorroro.Scanner.ScannerPhases.Phases
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Infrastructure;
    using Domain;
    using Velteza.Scanner.Domain;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// Scanner phase for identification of controllers in PROFINET network.
    /// </summary>
    public class IdentifyControllersPhase : ScannerPhase
    {
        /// <summary>
        /// Creates instance of IdentifyControllersPhase.
        /// </summary>
        /// <param name="scannerProcessors">Scanner processors available to the phase.</param>
        public IdentifyControllersPhase(IScannerProcessors scannerProcessors)
            : base(scannerProcessors)
        {
        }

        /// <summary>
        /// Finishes processing and starts next phase.
        /// </summary>
        public override void Finish()
        {
            // The handler is removed before the next phase starts. The SNMP processor is shared,
            // and a later completion would otherwise finish this phase again.
            ScannerProcessors.SnmpProcessor.CommunicationFinished -= CommunicationFinished;
            NextPhase.Start();
        }

        /// <summary>
        /// Processes current phase.
        /// </summary>        
        protected override void Process()
        {
            // The status is set before sending, so progress shows controller identification while
            // it runs.
            ScannerProcessors.SetScannerStatus(ScannerState.IdentifyController);
            // This is the only phase shown that uses the slow communication speed. Every other
            // phase shown uses the fast speed.
            ScannerProcessors.SetCommunicationPhase(ScannerSpeed.Slow);
            // The handler is subscribed before the request, so a completion raised during the call
            // is still handled.
            ScannerProcessors.SnmpProcessor.CommunicationFinished += CommunicationFinished;
            ScannerProcessors.SnmpProcessor.IdentifyControllers(CommunicationFilter);
        }

        /// <summary>
        /// Stop current phase and endless cycle.
        /// </summary>
        public override void Stop()
        {
            // Unsubscribing on stop keeps a late SNMP completion from restarting the chain.
            ScannerProcessors.SnmpProcessor.CommunicationFinished -= CommunicationFinished;
            NextPhase.Stop();
        }

        /// <summary>
        /// Validates if scanner cycle is correct.
        /// </summary>
        /// <param name="previousPhases">Previous phases to validate.</param>
        /// <exception cref="System.NullReferenceException">Is thrown, if the next phase is null, because the stopped phase has to be the first and the
        /// last phase in the scanner cycle.</exception>
        /// <exception cref="System.ArgumentException">Is thrown, if previous phases of the phase contain this instance of phase to prevent mistake
        /// when multiple instances of the same phase type are in the scanner cycle or if the list of previous phases does not contain IdentifyDevicesPhase.</exception>
        public override void Validate(List<IScannerDomainPhase> previousPhases)
        {
            if (NextPhase == null)
            {
                throw new NullReferenceException("IdentifyControllersPhase NextPhase is null. Phases do not form circle. It has to start with stopped phase and end with stopped phase.");
            }

            // Each instance may appear once. A repeat means the same object was placed twice in
            // the cycle.
            if (previousPhases.Contains(this))
            {
                throw new ArgumentException("This instance of IdentifyControllersPhase was already added. There is duplication of phase object instances in the factory.");
            }

            // The type match is exact, so an IdentifyDevicesPhase must come earlier in the cycle.
            if (!previousPhases.Any(p => p.GetType() == typeof(IdentifyDevicesPhase)))
            {
                throw new ArgumentException("Prerequisities for IdentifyControllersPhase are not met. Previous phases do not contain IdentifyDevicesPhase.");
            }

            // The phase is added before recursing, so later phases see it among their
            // prerequisites.
            previousPhases.Add(this);
            NextPhase.Validate(previousPhases);
        }

        /// <summary>
        /// This handler runs when the SNMP processor reports completion, and it moves on to the
        /// next phase.
        /// </summary>
        private void CommunicationFinished(object sender, EventArgs e)
        {
            Finish();
        }
    }
}
