/*
 * Provides a phase that sits in a scanner phase chain but does no work. Every lifecycle method is
 * empty, and both filters accept everything. RegisterNextPhase returns its argument without
 * storing it, so NextPhase changes only through its setter.
 */
using System.Collections.Generic;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.ScannerPhases.Domain;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.ScannerPhases.Phases
{
    /// <summary>
    /// A phase that does not do anything.
    /// </summary>
    public class EmptyScannerPhase : IScannerPhase, IScannerDomainPhase
    {
        public PhaseFilter PhaseFilter { get; set; } = new PhaseFilter(() => true);

        public CommunicationFilter CommunicationFilter { get; set; } = new CommunicationFilter((IScannerDevice _) => true);

        public EmptyScannerPhase(IScannerProcessors scannerProcessors)
        {
            ScannerProcessors = scannerProcessors;
        }

        public IScannerProcessors ScannerProcessors { get; set; }

        public IScannerDomainPhase NextPhase { get; set; }

        public void Finish()
        {
        }

        public IScannerDomainPhase RegisterNextPhase(IScannerDomainPhase phase)
        {
            return phase;
        }

        public void Start()
        {
        }

        public void Stop()
        {
        }

        /// <summary>
        /// Does not add this phase to the list and does not call NextPhase, so a chain validation
        /// that reaches it ends here.
        /// </summary>
        public void Validate(List<IScannerDomainPhase> previousPhases)
        {
        }
    }
}
