/*
 * Supplies the next record parameters on request and carries settable finished and failed flags.
 */
namespace Dorroro.Scanner.RecordProcessors {
    using Velteza.Scanner.Domain.Interfaces;

    public interface IRecordProcessor {
        bool IsFinished { get; set; }
        bool IsFailed { get; set; }
        IScannerRecordParameters GetNextParameters();
    }
}
