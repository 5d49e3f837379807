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
    /// Scanner phase for reading implicit IM0 FilterData record.
    /// </summary>
    public class ReadIm0FilterDataPhase : ScannerPhase
    {
        /// <summary>
        /// Creates instance of ReadIm0FilterDataPhase.
        /// </summary>
        /// <param name="scannerProcessors">Scanner processors available to the phase.</param>
        public ReadIm0FilterDataPhase(IScannerProcessors scannerProcessors)
            : base(scannerProcessors)
        {
        }

        /// <summary>
        /// Finishes processing and starts next phase.
        /// </summary>
        public override void Finish()
        {
            // The handler is removed before the next phase starts, so a further completion from
            // the shared processor is ignored by this phase.
            ScannerProcessors.ReadImplicitProcessor.CommunicationFinished -= CommunicationFinished;
            NextPhase.Start();
        }

        /// <summary>
        /// Processes current phase.
        /// </summary>        
        protected override void Process()
        {
            // The status is reported before sending, so progress names this step during the reads.
            ScannerProcessors.SetScannerStatus(ScannerState.ReadIm0Data);
            ScannerProcessors.SetCommunicationPhase(ScannerSpeed.Fast);
            // The handler is subscribed before the requests go out, so a completion raised during
            // sending is handled.
            ScannerProcessors.ReadImplicitProcessor.CommunicationFinished += CommunicationFinished;
            // The call matches the PD real data phase except for the record index.
            ScannerProcessors.ReadImplicitProcessor.SendReadImplicitRequests(CommunicationFilter, 0xF840, true, false);
        }

        /// <summary>
        /// Stop current phase and endless cycle.
        /// </summary>
        public override void Stop()
        {
            // Unsubscribing on stop keeps a late completion from starting the next phase.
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
                throw new NullReferenceException("ReadIm0FilterDataPhase NextPhase is null. Phases do not form circle. It has to start with stopped phase and end with stopped phase.");
            }

            // A repeated instance means one object sits twice in the cycle, and it is rejected
            // here.
            if (previousPhases.Contains(this))
            {
                throw new ArgumentException("This instance of ReadIm0FilterDataPhase was already added. There is duplication of phase object instances in the factory.");
            }

            // The type match is exact, so only a ReadEpmPhase earlier in the cycle meets this
            // requirement.
            if (!previousPhases.Any(p => p.GetType() == typeof(ReadEpmPhase)))
            {
                throw new ArgumentException("Prerequisities for ReadIm0FilterDataPhase are not met. Previous phases do not contain ReadEpmPhase.");
            }

            // The phase is recorded before recursing, so successors can find it.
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
