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
    /// Scanner phase for reading modules with modules port records.
    /// </summary>
    public class ReadModulesPhase : ScannerPhase
    {
        /// <summary>
        /// Creates instance of ReadModulesPhase.
        /// </summary>
        /// <param name="scannerProcessors">Scanner processors available to the phase.</param>
        public ReadModulesPhase(IScannerProcessors scannerProcessors)            
            : base(scannerProcessors)
        {
        }

        /// <summary>
        /// Finishes processing and starts next phase.
        /// </summary>
        public override void Finish()
        {
            // The handler is removed before the next phase starts, since the implicit read
            // processor is shared with other phases.
            ScannerProcessors.ReadImplicitProcessor.CommunicationFinished -= CommunicationFinished;
            NextPhase.Start();
        }

        /// <summary>
        /// Processes current phase.
        /// </summary>
        protected override void Process()
        {
            // The status is reported first, so progress names this step while the module reads
            // run.
            ScannerProcessors.SetScannerStatus(ScannerState.ReadModules);
            ScannerProcessors.SetCommunicationPhase(ScannerSpeed.Fast);
            // The handler is subscribed before sending, so a completion raised during sending
            // still finishes the phase.
            ScannerProcessors.ReadImplicitProcessor.CommunicationFinished += CommunicationFinished;
            // The call takes the same arguments as the other implicit reads except for the record
            // index.
            ScannerProcessors.ReadImplicitProcessor.SendReadImplicitRequests(CommunicationFilter, 0xF000, true, false);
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
                throw new NullReferenceException("ReadModulesPhase NextPhase is null. Phases do not form circle. It has to start with stopped phase and end with stopped phase.");
            }

            // A repeated instance means one object was placed twice, and it is rejected before it
            // can make the walk loop.
            if (previousPhases.Contains(this))
            {
                throw new ArgumentException("This instance of ReadModulesPhase was already added. There is duplication of phase object instances in the factory.");
            }

            // The type match is exact, so only a ReadEpmPhase placed earlier in the cycle meets
            // this requirement.
            if (!previousPhases.Any(p => p.GetType() == typeof(ReadEpmPhase)))
            {
                throw new ArgumentException("Prerequisities for ReadModulesPhase are not met. Previous phases do not contain ReadEpmPhase.");
            }

            // The phase is recorded before recursing, so successors can see it.
            previousPhases.Add(this);
            NextPhase.Validate(previousPhases);
        }

        /// <summary>
        /// This handler runs when the processor reports its requests done, and it advances the
        /// cycle.
        /// </summary>
        private void CommunicationFinished(object sender, EventArgs e)
        {
            Finish();
        }
    }
}
