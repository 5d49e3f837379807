/*
 * Holds the scanner idle between cycles: Process runs an optional idle callback and reports Idle
 * status. It then arms a one-shot timer for the configured IdleTime, or, for a manual network
 * scanner, runs the stop callback instead. When the timer elapses, Finish starts NextPhase, so the
 * chain advances without an outside call. Validate checks this phase's place in the chain.
 */
using System;
using System.Collections.Generic;
using Velteza.Scanner.Domain.Interfaces;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.ScannerPhases.Domain;
using System.Linq;

namespace Dorroro.Scanner.ScannerPhases.Phases
{
    public class IdlePhase : ScannerPhase, IDisposable
    {
        private readonly ScannerTimer idleTimer;
        private readonly Action idleAction;
        private Action stopAction;

        public IdlePhase(IScannerProcessors scannerProcessors)
            : base(scannerProcessors)
        {
            this.idleTimer = new ScannerTimer
                                (100, this.IdleTimerElapsed, scannerProcessors.ScannerUtilities.HandleException);
            // One-shot, so each Process call schedules a single elapse and transition.
            this.idleTimer.AutoReset = false;
        }

        /// <summary>
        /// Either callback may be null; Process skips null ones through the null-conditional
        /// invoke.
        /// </summary>
        public IdlePhase(IScannerProcessors scannerProcessors, Action idleAction, Action stopAction)
            :this(scannerProcessors)
        {
            this.idleAction = idleAction;
            this.stopAction = stopAction;
        }

        public override void Finish()
        {
            this.NextPhase.Start();
        }

        protected override void Process()
        {
            this.idleAction?.Invoke();
            this.ScannerProcessors.SetScannerStatus(Velteza.Scanner.Domain.ScannerState.Idle);
            if (!this.ScannerProcessors.ScannerSettings.ManualNetworkScanner)
            {
                // The interval is read from settings each time the phase runs.
                this.idleTimer.SetTimer(this.ScannerProcessors.ScannerSettings.IdleTime);
                this.idleTimer.Start();
            }
            else
                this.stopAction?.Invoke();
        }

        public override void Stop()
        {
            // Prevents a pending elapse from calling Finish and starting NextPhase.
            this.idleTimer.Stop();
        }

        /// <summary>
        /// This phase adds itself to the shared list and then hands the list to NextPhase, so the
        /// list builds up the chain in order.
        /// </summary>
        public override void Validate(List<IScannerDomainPhase> previousPhases)
        {
            if(this.NextPhase == null)
                throw new NullReferenceException("IdlePhase NextPhase is null. Phases do not form circle. It has to start with stopped phase and end with stopped phase.");
            if(previousPhases.Contains(this))
                throw new ArgumentException("This instance of IdlePhase was already added. There is duplication of phase object instances in the factory.");
            if(!previousPhases.Any(p => p.GetType() == typeof(StoppedPhase)))
                throw new ArgumentException("Prerequisities for IdlePhase are not met. Previous phases do not contain StoppedPhase.");

            previousPhases.Add(this);
            this.NextPhase.Validate(previousPhases);
        }

        private void IdleTimerElapsed()
        {
            this.idleTimer.Stop();
            this.Finish();
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // With disposing false nothing is released.
                this.idleTimer?.Dispose();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
