namespace Dorroro.Scanner.ScannerPhases.Phases
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Infrastructure;
    using Domain;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// Scanner phase providing stopped state as a starting and end phase of the scanning algorithm.
    /// </summary>
    public class StoppedPhase : ScannerPhase
    {
        /// <summary>
        /// Creates instance of StoppedPhase.
        /// </summary>
        /// <param name="scannerProcessors">Scanner processors available to the phase.</param>
        public StoppedPhase(IScannerProcessors scannerProcessors)
            : base(scannerProcessors)
        {
        }

        /// <summary>
        /// Finishes processing and starts next phase.
        /// </summary>
        public override void Finish()
        {
            // The stopped phase has no work of its own, so finishing only hands control on to the
            // next phase of the cycle.
            NextPhase.Start();
        }

        /// <summary>
        /// Processes current phase.
        /// </summary>
        protected override void Process()
        {
            // Processing passes straight through, so starting the cycle at this phase starts the
            // first working phase at once.
            NextPhase.Start();
        }

        /// <summary>
        /// Stop current phase and endless cycle.
        /// </summary>
        public override void Stop()
        {
            // Stop is passed along the chain. Each phase removes its own completion handler and
            // then forwards the stop to its successor.
            NextPhase.Stop();
        }

        /// <summary>
        /// Validates if scanner cycle is correct.
        /// </summary>
        /// <param name="previousPhases">Previous phases to validate.</param>
        /// <exception cref="System.NullReferenceException">Is thrown, if the next phase is null, because the stopped phase has to be the first and the
        /// last phase in the scanner cycle.</exception>
        /// <exception cref="System.ArgumentException">Is thrown, if the stopped phase has no previous idle phase, if previous phases contain another
        /// instance of stopped phase (this phase has to be the same as the one already in the phases list) or if the list of previous phases is not
        /// empty, because the stopped phase has to be the first phase in the scanner cycle.</exception>
        public override void Validate(List<IScannerDomainPhase> previousPhases)
        {
            if (NextPhase == null)
            {
                throw new NullReferenceException("StoppedPhase NextPhase is null. Phases do not form circle. It has to start with stopped phase and end with stopped phase.");
            }

            // When validation comes back round to this same instance, the cycle is closed. It is
            // accepted only if an IdlePhase was met somewhere on the way.
            if (previousPhases.Contains(this))
            {
                if (!previousPhases.Any(p => p.GetType() == typeof(IdlePhase)))
                {
                    throw new ArgumentException("Prerequisities for StoppedPhase are not met. Previous phases do not contain IdlePhase.");
                }

                // Returning here ends the recursive walk. Without it, validation would go round
                // the cycle forever.
                return;
            }

            if (previousPhases.Any(p => p.GetType() == typeof(ScannerPhase) && p != this))
            {
                throw new ArgumentException("Another instance of StoppedPhase is already used. Use the same instance again to close scanner cycle.");
            }

            // Any earlier entry means validation did not begin at this phase, and this phase must
            // open the cycle.
            if (previousPhases.Any())
            {
                throw new ArgumentException("StoppedPhase has to be the first phase and the last phase of the scanner cycle. Use the same instance for both.");
            }

            // This instance is recorded first so that the closing check above recognises it when
            // the walk returns to it.
            previousPhases.Add(this);
            NextPhase.Validate(previousPhases);
        }
    }
}
