namespace Velteza.Scanner.Domain.Interfaces
{
    using System;

    /// <summary>
    /// One diagnosis entry read from a device.
    /// </summary>
    public interface IScannerDiagnosticEntry
    {
        DiagnosticEntryType EntryType { get; set; }

        uint Api { get; set; }

        ushort ErrorType { get; set; }

        ushort ExtErrorType { get; set; }

        uint ExtAddValue { get; set; }

        MaintenanceType Maintenance { get; set; }

        Qualifier Qualifier { get; set; }

        SeverityType Severity { get; set; }

        string ErrorText { get; set; }

        string HelpText { get; set; }

        /// <summary>
        /// The record processor fills UserData only for manufacturer-specific entries.
        /// </summary>
        byte[] UserData { get; set; }

        ushort SlotNumber { get; set; }

        ushort SubslotNumber { get; set; }

        ushort ChannelNumber { get; set; }

        byte Specifier { get; set; }

        /// <summary>
        /// The record processor sets this to the local time the entry was built, not to a time read
        /// from the device.
        /// </summary>
        DateTime TimeStamp { get; set; }
    }
}
