namespace Velteza.Scanner.Processing.Domain
{
    using System.Collections.Generic;

    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// Fills the texts and severity of diagnosis entries read from a device.
    /// </summary>
    public interface IDiagnosticDataManager
    {
        void UpdateGsdmlDiagnosticData(IScannerDevice device, IList<IScannerDiagnosticEntry> diagnosticEntries);
    }
}
