namespace Velteza.Scanner.Domain.Interfaces
{
    /// <summary>
    /// The I&amp;M 5 data of a device.
    /// </summary>
    public interface IScannerIm5Data
    {

    }
}
