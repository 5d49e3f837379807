namespace Dorroro.Domain
{
    using System;
    using Dorroro.Domain.Base;
    using Velteza.Scanner.Domain;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// One diagnosis entry of a device, with its place, kind and texts.
    /// </summary>
    [Serializable]
    public class DiagnosticEntry : NotifyPropertyChanged, IScannerDiagnosticEntry
    {
        /// <summary>
        /// Texts and user data start empty, not null, so a new entry can be read or written without
        /// null checks.
        /// </summary>
        public DiagnosticEntry()
        {
            this.ErrorText = string.Empty;
            this.HelpText = string.Empty;
            // An empty array stands for an entry that carries no user data.
            this.UserData = new byte[0];
        }

        public DiagnosticEntryType EntryType { get; set; }

        public uint Api { get; set; }

        public ushort SlotNumber { get; set; }

        public ushort SubslotNumber { get; set; }

        public ushort ChannelNumber { get; set; }

        public ushort ErrorType { get; set; }

        public ushort ExtErrorType { get; set; }

        public uint ExtAddValue { get; set; }

        public byte Specifier { get; set; }

        public MaintenanceType Maintenance { get; set; }

        public Qualifier Qualifier { get; set; }

        public SeverityType Severity { get; set; }

        public string ErrorText { get; set; }

        public string HelpText { get; set; }

        public byte[] UserData { get; set; }

        public DateTime TimeStamp { get; set; }
    }
}
