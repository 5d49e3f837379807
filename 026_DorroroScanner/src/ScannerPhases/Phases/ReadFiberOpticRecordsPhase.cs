namespace Dorroro.Scanner.ScannerPhases.Phases
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Domain;
    using Infrastructure;
    using Velteza.Scanner.Domain;
    using Velteza.Scanner.Domain.Converters;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// Scanner phase for reading implicit fiber optic records.
    /// </summary>
    public class ReadFiberOpticRecordsPhase : ScannerPhase
    {
        /// <summary>
        /// Creates instance of ReadFiberOpticRecordsPhase.
        /// </summary>
        /// <param name="scannerProcessors">Scanner processors available to the phase.</param>
        public ReadFiberOpticRecordsPhase(IScannerProcessors scannerProcessors)
            : base(scannerProcessors)
        {
        }

        /// <summary>
        /// Finishes processing and starts next phase.
        /// </summary>
        public override void Finish()
        {
            // The handler is removed before the next phase starts. Otherwise a later completion
            // from the shared implicit read processor would finish this phase a second time.
            ScannerProcessors.ReadImplicitProcessor.CommunicationFinished -= CommunicationFinished;
            NextPhase.Start();
        }

        /// <summary>
        /// Processes current phase.
        /// </summary>        
        protected override void Process()
        {
            // The status is set before any request is sent, so progress already shows this step
            // while the reads run.
            ScannerProcessors.SetScannerStatus(ScannerState.ReadFiberOptic);
            ScannerProcessors.SetCommunicationPhase(ScannerSpeed.Fast);
            // The handler is subscribed before sending, so a completion raised while the requests
            // are being sent is still handled.
            ScannerProcessors.ReadImplicitProcessor.CommunicationFinished += CommunicationFinished;
            // Requests go only to ports that IsValidForPort accepts, that is, ports whose MAU type
            // is fiber optic.
            ScannerProcessors.ReadImplicitProcessor.SendPortReadImplicitRequests(CommunicationFilter, 0x8060, true, IsValidForPort);
        }

        /// <summary>
        /// Stop current phase and endless cycle.
        /// </summary>
        public override void Stop()
        {
            // Unsubscribing on stop keeps a late completion from starting the next phase after the
            // cycle has been stopped.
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
                throw new NullReferenceException("ReadFiberOpticRecordsPhase NextPhase is null. Phases do not form circle. It has to start with stopped phase and end with stopped phase.");
            }

            // Each instance may appear only once. Seeing it again means the same object was placed
            // twice in the cycle.
            if (previousPhases.Contains(this))
            {
                throw new ArgumentException("This instance of ReadFiberOpticRecordsPhase was already added. There is duplication of phase object instances in the factory.");
            }

            // The type match is exact, so a subclass of ReadEpmPhase does not meet this
            // prerequisite.
            if (!previousPhases.Any(p => p.GetType() == typeof(ReadEpmPhase)))
            {
                throw new ArgumentException("Prerequisities for ReadFiberOpticRecordsPhase are not met. Previous phases do not contain ReadEpmPhase.");
            }

            // The phase is added before recursing, so later phases can find it among their
            // prerequisites.
            previousPhases.Add(this);
            NextPhase.Validate(previousPhases);
        }

        private void CommunicationFinished(object sender, EventArgs e)
        {
            Finish();
        }

        /// <summary>
        /// This filter decides which ports receive a request. Ports that are not fiber optic are
        /// skipped.
        /// </summary>
        private bool IsValidForPort(IScannerPort port)
        {
            return ScannerMauTypeConverter.IsMauTypeFiberOptic(port.MauType);
        }
    }
}
