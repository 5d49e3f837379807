using Velteza.Scanner.Common.Interfaces;

namespace Velteza.S7
{
    /// <summary>
    /// Scans S7 devices over the S7 online services; the core registers it as the single
    /// <see cref="IS7ScannerManager"/>.
    /// </summary>
    public class S7Manager : IS7ScannerManager
    {
    }
}
