namespace Velteza.Scanner.Domain.Interfaces
{
    /// <summary>
    /// One wireless value.
    /// </summary>
    public interface IScannerWirelessDataEntryValue
    {
        string Oid { get; set; }

        string OidEnd { get; set; }

        string Value { get; set; }

        /// <summary>
        /// Translation is kept beside the raw Value.
        /// </summary>
        string Translation { get; set; }
    }
}
