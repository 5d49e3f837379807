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
    /// Scanner phase for reading AR records.
    /// </summary>
    public class ReadArRecordsPhase : ScannerPhase
    {
        /// <summary>
        /// Creates instance of ReadArRecordsPhase.
        /// </summary>
        /// <param name="scannerProcessors">Scanner processors available to the phase.</param>
        public ReadArRecordsPhase(IScannerProcessors scannerProcessors)
            : base(scannerProcessors)
        {
        }

        /// <summary>
        /// Finishes processing and starts next phase.
        /// </summary>
        public override void Finish()
        {
            // The handler is removed before the next phase starts, so another completion from the
            // shared PNIO processor cannot finish this phase twice.
            ScannerProcessors.PnioProcessor.CommunicationFinished -= CommunicationFinished;
            NextPhase.Start();
        }

        /// <summary>
        /// Processes current phase.
        /// </summary>        
        protected override void Process()
        {
            // The status is reported before the requests are sent, so progress names this step for
            // the whole time the reads run.
            ScannerProcessors.SetScannerStatus(ScannerState.ReadAr);
            ScannerProcessors.SetCommunicationPhase(ScannerSpeed.Fast);
            // The handler is subscribed before sending, so a completion raised during sending
            // still moves the cycle on.
            ScannerProcessors.PnioProcessor.CommunicationFinished += CommunicationFinished;
            ScannerProcessors.PnioProcessor.SendArRequests();
        }

        /// <summary>
        /// Stop current phase and endless cycle.
        /// </summary>
        public override void Stop()
        {
            // Unsubscribing on stop keeps a late completion from restarting the chain after the
            // scan has stopped.
            ScannerProcessors.PnioProcessor.CommunicationFinished -= CommunicationFinished;
            NextPhase.Stop();
        }

        /// <summary>
        /// Validates if scanner cycle is correct.
        /// </summary>
        /// <param name="previousPhases">Previous phases to validate.</param>
        /// <exception cref="System.NullReferenceException">Is thrown, if the next phase is null, because the stopped phase has to be the first and the
        /// last phase in the scanner cycle.</exception>
        /// <exception cref="System.ArgumentException">Is thrown, if previous phases of the phase contain this instance of phase to prevent mistake
        /// when multiple instances of the same phase type are in the scanner cycle or if the list of previous phases does not contain ReadEpmPhase.</exception>
        public override void Validate(List<IScannerDomainPhase> previousPhases)
        {
            if (NextPhase == null)
            {
                throw new NullReferenceException("ReadArRecordsPhase NextPhase is null. Phases do not form circle. It has to start with stopped phase and end with stopped phase.");
            }

            // A repeated instance means one object sits twice in the cycle, which would otherwise
            // make the walk loop.
            if (previousPhases.Contains(this))
            {
                throw new ArgumentException("This instance of ReadArRecordsPhase was already added. There is duplication of phase object instances in the factory.");
            }

            // The type match is exact, so only a ReadEpmPhase placed earlier in the cycle
            // satisfies it.
            if (!previousPhases.Any(p => p.GetType() == typeof(ReadEpmPhase)))
            {
                throw new ArgumentException("Prerequisities for ReadArRecordsPhase are not met. Previous phases do not contain ReadEpmPhase.");
            }

            // The phase is added before recursing, so phases further on can see it as a
            // prerequisite.
            previousPhases.Add(this);
            NextPhase.Validate(previousPhases);
        }

        /// <summary>
        /// This handler runs when the processor reports its requests done, and it moves the cycle
        /// to the next phase.
        /// </summary>
        private void CommunicationFinished(object sender, EventArgs e)
        {
            Finish();
        }
    }
}
