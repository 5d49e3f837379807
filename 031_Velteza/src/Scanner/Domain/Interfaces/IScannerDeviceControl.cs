namespace Velteza.Scanner.Domain.Interfaces
{
    /// <summary>
    /// Device operations the scanner offers.
    /// </summary>
    public interface IScannerDeviceControl
    {

    }
}
