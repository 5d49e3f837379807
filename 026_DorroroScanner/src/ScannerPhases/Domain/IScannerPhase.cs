/*
 * Extends the domain scanner phase with read access to the shared scanner processors.
 */
namespace Dorroro.Scanner.ScannerPhases.Domain {
    using Dorroro.Scanner.Infrastructure;
    using Velteza.Scanner.Domain.Interfaces;

    public interface IScannerPhase : IScannerDomainPhase {
        IScannerProcessors ScannerProcessors { get; }
    }
}
