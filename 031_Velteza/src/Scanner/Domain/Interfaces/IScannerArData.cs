namespace Velteza.Scanner.Domain.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// The application relations of a device.
    /// </summary>
    public interface IScannerArData
    {
        /// <summary>
        /// The record processor sets this once an ARData record was processed, even when the record
        /// reported no connections.
        /// </summary>
        bool IsChecked { get; set; }

        IEnumerable<IScannerArConnection> ScannerArConnections { get; }

        void AddConnection(IScannerArConnection connection);

        void RemoveConnection(IScannerArConnection connection);

        void ClearConnections();
    }
}
