namespace Velteza.Scanner.Domain.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// One wireless value group, read by its OID.
    /// </summary>
    public interface IScannerWirelessDataEntry
    {
        string Name { get; set; }

        string Oid { get; set; }

        /// <summary>
        /// Values can only be read here. They are added and removed through the two methods below.
        /// </summary>
        IEnumerable<IScannerWirelessDataEntryValue> ScannerWirelessEntryValues { get; }

        void AddWirelessEntryData(IScannerWirelessDataEntryValue wirelessData);

        void RemoveWirelessEntryData(IScannerWirelessDataEntryValue wirelessData);

        bool IsAvailable { get; set; }
    }
}
