namespace Dorroro
{
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// The parameters of one record read or write as the domain hands them on; the device control
    /// passes them to the scanner as they are, so they are the scanner's record parameters.
    /// </summary>
    public interface IRecordParameters : IScannerRecordParameters
    {
    }
}
