namespace Velteza.Scanner.Domain.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// The wireless data read from a device.
    /// </summary>
    public interface IScannerWirelessData
    {
        IEnumerable<IScannerWirelessDataEntry> ScannerWirelessEntries { get; }

        void AddWirelessData(IScannerWirelessDataEntry wirelessData);

        void RemoveWirelessData(IScannerWirelessDataEntry wirelessData);
    }
}
