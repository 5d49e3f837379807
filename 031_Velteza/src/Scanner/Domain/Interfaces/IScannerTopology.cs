namespace Velteza.Scanner.Domain.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// The devices found by a scan.
    /// </summary>
    public interface IScannerTopology
    {
        void AddDevice(IScannerDevice scannerDevice);

        void AddDevices(IList<IScannerDevice> scannerDevices);

        void RemoveDevice(IScannerDevice scannerDevice);

        void RemoveDevices(IList<IScannerDevice> scannerDevices);

        void Clear();

        /// <summary>
        /// The scanning PC as a device of the topology, or null before it is known.
        /// </summary>
        IScannerDevice ScannerPc { get; }
    }
}
