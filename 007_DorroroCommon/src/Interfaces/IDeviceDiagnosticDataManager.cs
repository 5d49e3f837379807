using Dorroro.Domain;
using Velteza.Scanner.Processing.Domain;
using System.Collections.Generic;

namespace Dorroro.Common.Interfaces
{
    /// <summary>
    /// Performs a diagnostic process for dorroro devices.
    /// </summary>
    public interface IDeviceDiagnosticDataManager : IDiagnosticDataManager
    {
        /// <summary>
        /// Updates the diagnostic data of the gsdml device tree.
        /// </summary>
        /// <param name="devices">Devices to update diagnostic data of.</param>
        void UpdateGsdmlDiagnosticData(IEnumerable<IDevice> devices);

        /// <summary>
        /// Updates the diagnostic data of the gsdml device tree.
        /// </summary>
        /// <param name="device">Device to update diagnostic data of.</param>
        void UpdateGsdmlDiagnosticData(IDevice device);

        /// <summary>
        /// Updates the diagnostic data of the gsdml device tree.
        /// </summary>
        /// <param name="device">Device to update diagnostic data of.</param>
        /// <param name="diagnosticEntries">Diagnostic entries to set as the new diagnostics.</param>
        void UpdateGsdmlDiagnosticData(IDevice device, IList<Dorroro.Domain.DiagnosticEntry> diagnosticEntries);
    }
}
