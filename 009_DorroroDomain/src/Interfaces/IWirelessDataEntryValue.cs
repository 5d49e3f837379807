namespace Dorroro.Domain.Interfaces
{
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// One wireless value, read by its OID.
    /// </summary>
    public interface IWirelessDataEntryValue : IScannerWirelessDataEntryValue
    {
    }
}
