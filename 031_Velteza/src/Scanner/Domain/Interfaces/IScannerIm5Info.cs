namespace Velteza.Scanner.Domain.Interfaces
{
    /// <summary>
    /// The I&amp;M 5 information of a device.
    /// </summary>
    public interface IScannerIm5Info
    {

    }
}
