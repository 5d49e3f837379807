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
    /// Scanner phase for reading well-known IM* records.
    /// </summary>
    public class ReadImRecordsPhase : ScannerPhase
    {
        /// <summary>
        /// Creates instance of ReadImRecordsPhase.
        /// </summary>
        /// <param name="scannerProcessors">Scanner processors available to the phase.</param>
        public ReadImRecordsPhase(IScannerProcessors scannerProcessors)
            : base(scannerProcessors)
        {
        }

        /// <summary>
        /// Finishes processing and starts next phase.
        /// </summary>
        public override void Finish()
        {
            // The handler is removed first, so a further completion from the shared implicit read
            // processor cannot finish this phase again.
            ScannerProcessors.ReadImplicitProcessor.CommunicationFinished -= CommunicationFinished;
            NextPhase.Start();
        }

        /// <summary>
        /// Processes current phase.
        /// </summary>        
        protected override void Process()
        {
            // The status is set before sending, so progress already shows this step during the
            // reads.
            ScannerProcessors.SetScannerStatus(ScannerState.ReadIm);
            ScannerProcessors.SetCommunicationPhase(ScannerSpeed.Fast);
            // The handler is subscribed before the requests go out, so an early completion is not
            // missed.
            ScannerProcessors.ReadImplicitProcessor.CommunicationFinished += CommunicationFinished;
            // Unlike the fiber-optic phase, this call takes no port filter, so requests are not
            // limited by port type.
            ScannerProcessors.ReadImplicitProcessor.SendReadImplicitRequests(CommunicationFilter, 0xAFF0, true, false);
        }

        /// <summary>
        /// Stop current phase and endless cycle.
        /// </summary>
        public override void Stop()
        {
            // Unsubscribing on stop keeps a completion that arrives afterwards from starting the
            // next phase.
            ScannerProcessors.ReadImplicitProcessor.CommunicationFinished -= CommunicationFinished;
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
                throw new NullReferenceException("ReadImRecordsPhase NextPhase is null. Phases do not form circle. It has to start with stopped phase and end with stopped phase.");
            }

            // Each instance may appear only once in the cycle. A repeat points to the same object
            // being placed twice.
            if (previousPhases.Contains(this))
            {
                throw new ArgumentException("This instance of ReadImRecordsPhase was already added. There is duplication of phase object instances in the factory.");
            }

            // The type match is exact, so a subclass of ReadEpmPhase does not count as the
            // prerequisite.
            if (!previousPhases.Any(p => p.GetType() == typeof(ReadEpmPhase)))
            {
                throw new ArgumentException("Prerequisities for ReadImRecordsPhase are not met. Previous phases do not contain ReadEpmPhase.");
            }

            // The phase is added before recursing, so later phases can find it.
            previousPhases.Add(this);
            NextPhase.Validate(previousPhases);
        }

        /// <summary>
        /// This handler runs once the processor reports completion, and it hands the cycle on.
        /// </summary>
        private void CommunicationFinished(object sender, EventArgs e)
        {
            Finish();
        }
    }
}
