namespace Velteza.Scanner.Domain.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// One phase of a scan, chained to the next one.
    /// </summary>
    public interface IScannerDomainPhase
    {
        void Start();

        void Stop();

        /// <summary>
        /// Checks the phase against the phases that run before it.
        /// </summary>
        void Validate(List<IScannerDomainPhase> previousPhases);

        /// <summary>
        /// Sets the phase that follows and returns it, so calls can be chained.
        /// </summary>
        IScannerDomainPhase RegisterNextPhase(IScannerDomainPhase nextPhase);
    }
}
