/*
 * Base for a chain of scanner phases that share one set of processors. Each phase has a filter
 * that decides whether it runs and a link to a following phase. Start runs the subclass's Process
 * when the filter passes, and otherwise hands control straight to the next phase.
 */
using System.Collections.Generic;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.ScannerPhases.Phases;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.ScannerPhases.Domain
{
    public abstract class ScannerPhase : IScannerPhase, IScannerDomainPhase
    {
        public ScannerPhase(IScannerProcessors scannerProcessors)
        {
            ScannerProcessors = scannerProcessors;
            // Defaults to an empty phase, so a phase with no registered successor still has a
            // phase to call when it is skipped.
            NextPhase = new EmptyScannerPhase(scannerProcessors);
        }

        public IScannerProcessors ScannerProcessors { get; private set; }

        public PhaseFilter PhaseFilter { get; set; } = () => true;

        public CommunicationFilter CommunicationFilter { get; set; } = _ => true;

        public IScannerDomainPhase NextPhase { get; private set; }

        public IScannerDomainPhase RegisterNextPhase(IScannerDomainPhase nextPhase)
        {
            // Returns the argument so registrations can be chained, as in
            // a.RegisterNextPhase(b).RegisterNextPhase(c).
            NextPhase = nextPhase;

            return nextPhase;
        }

        public void Start()
        {
            if(PhaseFilter.Invoke())
            {
                Process();
            }
            else
            {
                // When the phase runs, Start does not start the next phase afterwards; only a
                // skipped phase passes control on here.
                NextPhase.Start();
            }
        }

        public abstract void Finish();

        protected abstract void Process();

        public abstract void Stop();

        public abstract void Validate(List<IScannerDomainPhase> previousPhases);
    }
}
