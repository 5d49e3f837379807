namespace Velteza.Scanner.Common.Interfaces
{
    /// <summary>
    /// The core's OMS and S7 scanner managers, as the scanner side sees them.
    /// </summary>
    public interface IScannerAuxiliaryCoreManager
    {
        IOmsScannerManager OmsManager { get; set; }

        IS7ScannerManager S7Manager { get; set; }
    }
}
