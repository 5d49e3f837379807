namespace Velteza.Scanner.Common.Interfaces
{
    /// <summary>
    /// The scanner manager of S7 devices, reached over the S7 online services; the auxiliary core
    /// manager hands it to the scanner beside the OMS scanner manager.
    /// </summary>
    public interface IS7ScannerManager
    {
    }
}
