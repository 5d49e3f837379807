namespace Velteza.Scanner.Domain.Interfaces
{
    /// <summary>
    /// A component of a device.
    /// </summary>
    public interface IScannerComponent
    {

    }
}
