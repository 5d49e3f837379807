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
    /// Scanner phase for reading implicit PD real data record.
    /// </summary>
    public class ReadPdRealDataPhase : ScannerPhase
    {
        /// <summary>
        /// Creates instance of ReadPdRealDataPhase.
        /// </summary>
        /// <param name="scannerProcessors">Scanner processors available to the phase.</param>
        public ReadPdRealDataPhase(IScannerProcessors scannerProcessors)
            : base(scannerProcessors)
        {
        }

        /// <summary>
        /// Finishes processing and starts next phase.
        /// </summary>
        public override void Finish()
        {
            // The handler is removed before the next phase starts, since the implicit read
            // processor is shared with the other record phases.
            ScannerProcessors.ReadImplicitProcessor.CommunicationFinished -= CommunicationFinished;
            NextPhase.Start();
        }

        /// <summary>
        /// Processes current phase.
        /// </summary>        
        protected override void Process()
        {
            // The status is set first, so progress shows this step while the reads run.
            ScannerProcessors.SetScannerStatus(ScannerState.ReadPdData);
            ScannerProcessors.SetCommunicationPhase(ScannerSpeed.Fast);
            // The handler is subscribed before sending, so an early completion still finishes the
            // phase.
            ScannerProcessors.ReadImplicitProcessor.CommunicationFinished += CommunicationFinished;
            // The call matches the IM0 filter data phase except for the record index.
            ScannerProcessors.ReadImplicitProcessor.SendReadImplicitRequests(CommunicationFilter, 0xF841, true, false);
        }

        /// <summary>
        /// Stop current phase and endless cycle.
        /// </summary>
        public override void Stop()
        {
            // Unsubscribing on stop keeps a late completion from restarting the chain.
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
                throw new NullReferenceException("ReadPdRealDataPhase NextPhase is null. Phases do not form circle. It has to start with stopped phase and end with stopped phase.");
            }

            // Each instance may appear once. A repeat points to the same object being placed twice
            // in the cycle.
            if (previousPhases.Contains(this))
            {
                throw new ArgumentException("This instance of ReadPdRealDataPhase was already added. There is duplication of phase object instances in the factory.");
            }

            // The type match is exact, so a subclass of ReadEpmPhase does not satisfy this check.
            if (!previousPhases.Any(p => p.GetType() == typeof(ReadEpmPhase)))
            {
                throw new ArgumentException("Prerequisities for ReadPdRealDataPhase are not met. Previous phases do not contain ReadEpmPhase.");
            }

            // The phase is added before recursing, so later phases can see it.
            previousPhases.Add(this);
            NextPhase.Validate(previousPhases);
        }

        /// <summary>
        /// This handler runs when the processor reports its requests done, and it advances to the
        /// next phase.
        /// </summary>
        private void CommunicationFinished(object sender, EventArgs e)
        {
            Finish();
        }
    }
}
