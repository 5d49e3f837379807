namespace Dorroro
{
    /// <summary>
    /// The parameters of one record read or write as the domain hands them on; the device control
    /// passes them to the scanner as they are.
    /// </summary>
    public interface IRecordParameters
    {
    }
}
