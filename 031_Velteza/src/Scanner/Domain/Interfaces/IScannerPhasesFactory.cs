namespace Velteza.Scanner.Domain.Interfaces
{
    /// <summary>
    /// Builds the chain of phases of one kind of scan.
    /// </summary>
    public interface IScannerPhasesFactory
    {
        IScannerDomainPhase Create(IScannerDomainPhaseFactory phasesFactory);
    }
}
